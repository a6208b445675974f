using System;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Waehrung : PocoBase, IWaehrungPlain
    {
        public int WaehrungID { get; set; }

        /// <summary>The ISO code.</summary>
        public string Kuerzel { get; set; }

        public string Symbol { get; set; }

        public string Bezeichnung { get; set; }

        public bool? HausWaehrung { get; set; }

        public bool? EWU { get; set; }

        public DateTime? EWUSeit { get; set; }

        /// <summary>The current rate: units of this currency per unit of the home currency.</summary>
        public decimal? Kurs { get; set; }

        /// <summary>Minor units per unit (100 gives 2 decimal digits).</summary>
        public int? Faktor { get; set; }
    }
}
