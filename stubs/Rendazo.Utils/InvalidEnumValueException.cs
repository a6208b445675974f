// Stand-in for the maker's general library Rendazo.Utils (InvalidEnumValueException), which cannot be had.
using System;

namespace Rendazo.Utils.Classes
{
    /// <summary>Thrown when an enum argument holds a value the method does not handle.</summary>
    public class InvalidEnumValueException : ArgumentOutOfRangeException
    {
        public InvalidEnumValueException(string paramName, int value, Type enumType)
            : base(paramName, value, string.Format("{0} is not a handled value of {1}.", value, enumType?.Name))
        {
        }
    }
}
