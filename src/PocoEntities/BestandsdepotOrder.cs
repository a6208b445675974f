/*
 * Holds one depot object's value on a date, in its own currency and in the home currency. It links
 * to its account through KontoID, which the Konto setter keeps in step with the object it holds.
 */
using System;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>The value of an object in an asset depot on a day.</summary>
    public class BestandsdepotOrder : PocoBase
    {
        private Konto _konto;

        public int BestandsdepotOrderID { get; set; }

        public int KontoID { get; set; }

        public string Objektbezeichnung { get; set; }

        public DateTime? Datum { get; set; }

        public decimal? Gesamtwert { get; set; }

        public decimal? GesamtwertHauswaehung { get; set; }

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
            set
            {
                _konto = value;
                // KontoID is not nullable, so clearing the account stores 0.
                KontoID = value?.KontoID ?? 0;
            }
        }
    }
}
