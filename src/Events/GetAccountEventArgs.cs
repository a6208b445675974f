/*
 * Event payload that passes a Konto through the settable Account property.
 */
using System;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Events
{
    public class GetAccountEventArgs : EventArgs
    {
        public Konto Account { get; set; }
    }
}
