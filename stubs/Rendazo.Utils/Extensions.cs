// Stand-in for the maker's general library Rendazo.Utils (extension methods), which cannot be had.
using System;

namespace Rendazo.Utils.Classes.Extensions
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>True when the two values differ by less than the delta.</summary>
        public static bool EqualsWithDelta(this double a, double b, double delta = 1e-9)
        {
            return Math.Abs(a - b) < delta;
        }
    }
}
