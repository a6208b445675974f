using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
    /// <summary>Asks for the stored rates of a currency.</summary>
    internal class LoadKursDatenArgs : EventArgs
    {
        public Waehrung Waehrung { get; set; }

        public IEnumerable<WaehrungKur> Daten { get; set; }
    }
}
