#!/bin/bash
# Runs each job in a temp folder with its own registry.
root=$PWD p=0 f=0
cd "$(mktemp -d)"; export MONO_REGISTRY_PATH=$PWD/reg
check() { if eval "$2"; then p=$((p+1)); else f=$((f+1)); echo "FAIL: $1"; fi; }
run() { timeout 60 mono "$@"; }
run $root/bin/DriverMateSetup.exe /s /key:ab-cd-12
check install 'cmp DriverMate/DriverMate.exe $root/stubs/DriverMate.exe && [ -f DriverMate/卸载驱动管家.exe ] && [ $(<DriverMate/license.key) = ABCD12 ]'
mkdir o; (cd o; run ../DriverMate/卸载驱动管家.exe /uninstall /q)
check uninstall '[ ! -e DriverMate ]'
mkdir DriverMate; run $root/bin/DriverMateSetup.exe /u /s
check 'uninstall nothing' "[ $? = 0 ] && [ -d DriverMate ]"
rm -f $root/bin/setup-ui.png; run $root/bin/DriverMateSetup.exe /uishot
check uishot '[ -s $root/bin/setup-ui.png ]'
echo "$p passed, $f failed"
[ $f = 0 ]
