// Stand-in for the maker's general library Rendazo.Utils (ValueNullException), which cannot be had.
using System;

namespace Rendazo.Utils.Classes
{
    /// <summary>Thrown when a value that must be set is null, like ArgumentNullException.</summary>
    public class ValueNullException : ArgumentNullException
    {
        public ValueNullException(string paramName) : base(paramName)
        {
        }
    }
}
