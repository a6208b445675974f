using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A computed, unsaved booking of a depot.</summary>
    public class DepotBuchungPlain : AuswertungBuchung, IAuswertungBuchung
    {
        /// <summary>The amount in the home currency; none counts as 0.</summary>
        public new decimal? BetragHauswaehrung
        {
            get => base.BetragHauswaehrung;
            set => base.BetragHauswaehrung = value ?? 0;
        }

        public new string Kategoriename { get; set; }

        public AccountType KontotypId { get; set; }

        public string Kontotyp { get; set; }

        public string WaehrungKuerzel { get; set; }
    }
}
