// Stand-in for the maker's general library Rendazo.Utils (exceptions part), which cannot be had: the exception
// thrown when a required value is null.
using System;

namespace Rendazo.Utils.Classes
{
    public class ValueNullException : ArgumentNullException
    {
        public ValueNullException(string paramName)
            : base(paramName)
        {
        }
    }
}
