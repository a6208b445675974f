using System;
using System.ComponentModel.DataAnnotations.Schema;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>The rate of a currency on a day.</summary>
    public class WaehrungKur : PocoBase
    {
        private Waehrung _waehrung;

        public int WaehrungKurID { get; set; }

        public int WaehrungID { get; set; }

        public DateTime? Datum { get; set; }

        /// <summary>Units of the currency per unit of the home currency.</summary>
        public decimal? Kurs { get; set; }

        [NotMapped]
        public KursTendenz Tendenz { get; set; }

        public Waehrung Waehrung
        {
            get => GetEntity(WaehrungID, _waehrung);
            set
            {
                _waehrung = value;
                WaehrungID = value?.WaehrungID ?? 0;
            }
        }
    }
}
