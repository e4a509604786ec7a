using System;
using System.Text;

namespace Shared.Utils
{
    public static class StringUtils
    {
        public static bool IsNullOrWhiteSpace(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// Appends the decimal digits of v without creating a string, so HUD text can be rebuilt
        /// every frame without garbage.
        /// </summary>
        public static void AppendInt(ref StringBuilder s, int v)
        {
            if (v < 0)
            {
                s.Append('-');
            }

            // Work on the negative value, which also holds int.MinValue.
            int n = v < 0 ? v : -v;
            int divisor = -1;
            while (n / 10 <= divisor)
            {
                divisor *= 10;
            }
            while (divisor != 0)
            {
                int digit = n / divisor;
                s.Append((char)('0' + digit));
                n -= digit * divisor;
                divisor /= 10;
            }
        }
    }
}
