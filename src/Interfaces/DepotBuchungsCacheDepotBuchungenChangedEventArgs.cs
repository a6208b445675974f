using System;

namespace Rendazo.DalraNex.Services.Interfaces
{
    public class DepotBuchungsCacheDepotBuchungenChangedEventArgs : EventArgs
    {
        public DepotBuchungsCacheDepotBuchungenChangedEventArgs(Type type)
        {
            Type = type;
        }

        /// <summary>The type of the rows that changed.</summary>
        public Type Type { get; }
    }
}
