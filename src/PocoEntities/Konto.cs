using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase
    {
        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        /// <summary>The bookings of this account.</summary>
        public IList<Buchung> BuchungKontoIDSet => GetSet<Buchung>(b => b.KontoID == KontoID);
    }
}
