// Stand-in for the maker's general library Rendazo.Utils (extension methods part), which cannot be had:
// rounding of amounts, midpoints away from zero.
using System;

namespace Rendazo.Utils.Classes.Extensions
{
    public static class Extensions
    {
        public static decimal DoRound(this decimal value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        public static decimal? DoRound(this decimal? value, int digits)
        {
            return value?.DoRound(digits);
        }
    }
}
