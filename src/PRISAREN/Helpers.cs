/*
 * Small static utilities: running an action after a delay, turning printf-style number
 * placeholders into .NET composite format items, and parsing hex strings into bytes.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PRISAREN
{
    public static class Helpers
    {
        /// <summary>
        /// Fire-and-forget: callers cannot await or cancel it, and an exception from action escapes
        /// the async void method rather than returning to the caller.
        /// </summary>
        public static async void WithDelay(Action action, TimeSpan delay)
        {
            await Task.Delay(delay);
            action();
        }

        public static string ConvertCStringToCompositeFormatting(string s, out int _valCount)
        {
            // The collapse runs before placeholders are matched, so "%%d" ends up as "{0}".
            var str = s.Replace("%%", "%");

            var varCount = 0;
            // %d and %.Nf are numbered in one pass, in the order they appear, so "%.2f %d" becomes
            // "{0:F2} {1}".
            str = Regex.Replace(str, @"%d|%\.(\d+)f", m => "{" + (varCount++) + (m.Groups[1].Success ? ":F" + m.Groups[1] : "") + "}");

            // Reports how many arguments the format expects: "%d of %d" becomes "{0} of {1}" with
            // a count of 2.
            _valCount = varCount;
            return str;
        }

        /// <summary>
        /// Reads two hex digits per byte, high digit first, and accepts upper- and lowercase
        /// letters: "1F" gives 1 * 16 + 15 = 31.
        /// </summary>
        public static byte[] Hex2Bytes(this string hexString)
        {
            if (hexString.Length % 2 == 1)
            {
                throw new Exception("The binary key cannot have an odd number of digits");
            }

            byte[] data = new byte[hexString.Length >> 1];

            for (int i = 0; i < (hexString.Length >> 1); ++i)
            {
                data[i] = (byte)((GetHexVal(hexString[i << 1]) << 4) + (GetHexVal(hexString[(i << 1) + 1])));
            }

            return data;

            // Subtracting '0' maps the digits, subtracting '7' (55) maps 'A' to 10, and
            // subtracting 'W' (87) maps 'a' to 10.
            int GetHexVal(char hex) => hex - (hex < ':' ? '0' : (hex < 'a' ? '7' : 'W'));
        }
    }
}
