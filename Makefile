bin/DriverMateSetup.exe: src/*.cs stubs/DriverMate.exe
	mkdir -p bin
	mcs -sdk:4.8 -target:winexe -out:$@ -r:System.Windows.Forms.dll -r:System.Drawing.dll -r:System.Management.dll -resource:stubs/DriverMate.exe,DriverMate.exe src/*.cs

test: bin/DriverMateSetup.exe
	xvfb-run -a bash tests/run.sh
