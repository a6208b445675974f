using System;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A computed, unsaved booking of a depot.</summary>
    public class DepotBuchungPlain : IAuswertungBuchung
    {
        public decimal? Betrag { get; set; }

        public decimal? BetragHauswaehrung { get; set; }

        public DateTime Buchungsdatum { get; set; }

        public DateTime Valuta { get; set; }

        public int? KontoID { get; set; }

        public string Kontoname { get; set; }

        public string Verwendungszweck { get; set; }

        public string Kategoriename { get; set; }

        public int KategorieID1 { get; set; }

        public AccountType KontotypId { get; set; }

        public string Kontotyp { get; set; }

        public string WaehrungKuerzel { get; set; }
    }
}
