using System;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An evaluation row that is not stored: a forecast, sum, balance or mirrored counter row.</summary>
    public class AuswertungBuchung : IAuswertungBuchung
    {
        private string _kontoname;

        public int BuchungID { get; set; }

        public int? SplittID { get; set; }

        public int Buchungstyp { get; set; }

        public AuswertungBuchungsArt Art { get; set; }

        public DateTime Valuta { get; set; }

        public DateTime Buchungsdatum { get; set; }

        /// <summary>Starts at 0, so sum rows can add up their children.</summary>
        public decimal? Betrag { get; set; } = 0;

        public decimal BetragHauswaehrung { get; set; }

        public decimal? MWSTSatz { get; set; }

        public decimal? NettoHauswaehrung { get; set; }

        public decimal? MWSTHauswaehrung { get; set; }

        public string Verwendungszweck { get; set; }

        public string Empfaenger { get; set; }

        public string EmpfBLZ { get; set; }

        public string EmpfKontonummer { get; set; }

        public string Notiz { get; set; }

        /// <summary>The set name, else the name of the account.</summary>
        public string Kontoname
        {
            get => string.IsNullOrEmpty(_kontoname) ? Konto?.Kontoname : _kontoname;
            set => _kontoname = value;
        }

        public bool IstAutomatischeGegenbuchung { get; set; }

        public Konto Konto { get; set; }

        public int? KontoID { get; set; }

        public Konto GegenKonto { get; set; }

        public int? GegenkontoID { get; set; }

        public Buchung GegenBuchung { get; set; }

        public int? GegenBuchungID { get; set; }

        public Adresse Adresse { get; set; }

        public int? AdresseID { get; set; }

        public Kategorie Kategorie1 { get; set; }

        public int KategorieID1 { get; set; }

        public Kategorie Kategorie2 { get; set; }

        public Kategorie Kategorie3 { get; set; }

        public Kategorie Kategorie4 { get; set; }

        public Kategorie Kategorie5 { get; set; }

        public bool Fixkosten { get; set; }

        public Termin Termin { get; set; }

        public PrognoseBuchungType PrognoseType { get; set; }

        public int SteuerRelevanz { get; set; }

        public string Kategoriename => Kategorie1?.Kategoriename;

        public string GegenbuchungKontoName => GegenKonto?.Kontoname;

        public bool IsUmbuchung => GegenkontoID.HasValue;

        public string KategorienameWithUmbuchung => IsUmbuchung ? "Umbuchung " + GegenbuchungKontoName : Kategoriename;

        public bool IsSplitKategorie => Kategorie1?.KategorieID == Buchung.SplitKategorieID;

        /// <summary>The category tree that holds the tax categories of the bookings; None when there is none.
        /// The classes here keep no derived values, so <paramref name="force"/> changes nothing.</summary>
        public static CategoryTrees Steuerbaum { get; private set; }

        public static void InitSteuerkategorie(CategoryTrees steuerBaum, bool force)
        {
            Steuerbaum = steuerBaum;
        }
    }
}
