/*
 * Exception type that only passes its message on to the base Exception.
 */
using System;

namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
    public class KursNotFoundException : Exception
    {
        public KursNotFoundException(string message)
            : base(message)
        {
        }
    }
}
