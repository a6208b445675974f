/*
 * A read-mostly view of one booking row shared by evaluations and the forecast. It exposes amounts
 * in original and home currency, the VAT split, counterparty and bank data, up to five category
 * levels, the account, counter account, address and schedule. Only Buchungstyp can be set.
 */
using System;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities.Interface
{
    /// <summary>A booking row as evaluations and the forecast see it.</summary>
    public interface IAuswertungBuchung
    {
        int BuchungID { get; }

        /// <summary>
        /// A value marks a split part; balance sums such as Konto.GetKontostandZuDatum skip such
        /// rows and count the main row instead.
        /// </summary>
        int? SplittID { get; }

        /// <summary>
        /// Konto.GetKontostandZuDatum reads 0 as booked, 2 as expected, 3 as future and 4 as
        /// scheduled.
        /// </summary>
        int Buchungstyp { get; set; }

        DateTime Valuta { get; }

        DateTime Buchungsdatum { get; }

        decimal? Betrag { get; }

        decimal BetragHauswaehrung { get; }

        decimal? MWSTSatz { get; }

        decimal? NettoHauswaehrung { get; }

        decimal? MWSTHauswaehrung { get; }

        string Verwendungszweck { get; }

        string Empfaenger { get; }

        string EmpfBLZ { get; }

        string EmpfKontonummer { get; }

        string Notiz { get; }

        string Kontoname { get; }

        string Kategoriename { get; }

        string KategorienameWithUmbuchung { get; }

        string GegenbuchungKontoName { get; }

        bool IsUmbuchung { get; }

        bool IsSplitKategorie { get; }

        bool IstAutomatischeGegenbuchung { get; }

        int? GegenBuchungID { get; }

        Konto Konto { get; }

        int? KontoID { get; }

        Konto GegenKonto { get; }

        int? GegenkontoID { get; }

        Adresse Adresse { get; }

        Kategorie Kategorie1 { get; }

        Kategorie Kategorie2 { get; }

        Kategorie Kategorie3 { get; }

        Kategorie Kategorie4 { get; }

        Kategorie Kategorie5 { get; }

        Termin Termin { get; }

        PrognoseBuchungType PrognoseType { get; }

        int SteuerRelevanz { get; }
    }
}
