using System;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>The price of a security on a day, in the security's currency.</summary>
    public class Kur : PocoBase
    {
        public int KurID { get; set; }

        public int WertpapierID { get; set; }

        public DateTime? Datum { get; set; }

        public decimal? Kurs { get; set; }
    }
}
