/*
 * Canonicalizes license keys by keeping only letters and digits, then uppercasing.
 */
using System.Linq;

namespace DriverMate
{
    public static class License
    {
        public static string Normalize(string key)
        {
            return new string(key.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }
    }
}
