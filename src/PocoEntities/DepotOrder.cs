using System;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An order of a security in a depot account.</summary>
    public class DepotOrder : PocoBase
    {
        private Konto _konto;
        private Wertpapier _wertpapier;

        public int DepotOrderID { get; set; }

        public int KontoID { get; set; }

        public int WertpapierID { get; set; }

        public DateTime OrderDatum { get; set; }

        public DateTime? Valuta { get; set; }

        public int? OrderTyp { get; set; }

        /// <summary>Pieces or nominal value; positive adds to the holding, negative removes from it.</summary>
        public decimal? Nennwert { get; set; }

        /// <summary>Price in the security's currency.</summary>
        public decimal? Kurs { get; set; }

        /// <summary>Units of the security's currency per unit of the home currency.</summary>
        public decimal? WechselKurs { get; set; }

        /// <summary>Fees in the home currency.</summary>
        public decimal? Courtage { get; set; }

        public decimal? Spesen { get; set; }

        public decimal? Gebuehren { get; set; }

        /// <summary>Fees and accrued interest in the security's currency.</summary>
        public decimal? FremdSpesen { get; set; }

        public decimal? Stueckzinsen { get; set; }

        public decimal? Cashflow { get; set; }

        public decimal? Bestand { get; set; }

        public decimal? MittKaufKurs { get; set; }

        public decimal? MittKaufDevKurs { get; set; }

        public decimal? ZinsUndDivi { get; set; }

        public OrderTyp OrderTypEnum => (OrderTyp)(OrderTyp ?? 0);

        /// <summary>
        /// The signed cash total of the order in the home currency: negative for a purchase (with its fees),
        /// positive for a sale (less its fees).
        /// </summary>
        public decimal SummeGesamt
        {
            get
            {
                var kursfaktor = Wertpapier?.Kursfaktor ?? 1;
                if (kursfaktor < 1)
                {
                    kursfaktor = 1;
                }
                var wechselKurs = WechselKurs ?? 0;
                if (wechselKurs <= 0)
                {
                    wechselKurs = 1;
                }
                var betragDevisen = (Nennwert ?? 0) * (Kurs ?? 0) / kursfaktor;
                var kostenDevisen = (FremdSpesen ?? 0) + (Stueckzinsen ?? 0);
                var kosten = (Courtage ?? 0) + (Spesen ?? 0) + (Gebuehren ?? 0);
                return -(betragDevisen + kostenDevisen) / wechselKurs - kosten;
            }
        }

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
            set
            {
                _konto = value;
                KontoID = value?.KontoID ?? 0;
            }
        }

        public Wertpapier Wertpapier
        {
            get => GetEntity(WertpapierID, _wertpapier);
            set
            {
                _wertpapier = value;
                WertpapierID = value?.WertpapierID ?? 0;
            }
        }

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<DepotOrder>().GetAll();
        }
    }
}
