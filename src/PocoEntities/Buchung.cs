using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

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
    }
}
