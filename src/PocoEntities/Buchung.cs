using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Buchung : PocoBase
    {
        private Konto _konto;

        public int BuchungID { get; set; }

        public int? KontoID { get; set; }

        public decimal? Betrag { get; set; }

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
            set
            {
                _konto = value;
                KontoID = value?.KontoID;
            }
        }

        /// <summary>The category tree that holds the tax categories of the bookings; None when there is none.
        /// The classes here keep no derived values, so <paramref name="force"/> changes nothing.</summary>
        public static CategoryTrees Steuerbaum { get; private set; }

        public static void InitSteuerkategorie(CategoryTrees steuerBaum, bool force)
        {
            Steuerbaum = steuerBaum;
        }
    }
}
