/*
 * Maps numeric column keys to column captions and returns a new dictionary on every call, so a
 * caller may change its copy without affecting others.
 */
namespace Rendazo.DalraNex.Services
{
  using System.Collections.Generic;

  public static class DelphiColumnDictionaries
  {
    public static Dictionary<int, string> GetBuchungsspaltenDict()
    {
      // Keys have gaps (19 to 22, 27 and 35 are absent), so indexing with such a key throws
      // KeyNotFoundException; use TryGetValue. Key 6 is added before 5, so enumeration need not
      // follow key order; sort by key where order matters.
      return new Dictionary<int, string> {
        { 0, "BuchungID" },
        { 1, "Notiz" },
        { 2, "Wertstellung" },
        { 3, "Buchungsdatum" },
        { 4, "Empfänger/Auftraggeber" },
        { 6, "BLZ" },
        { 5, "Kontonummer" },
        { 7, "Vorgang" },
        { 8, "Verwendungszweck" },
        { 9, "Kategorie" },
        { 10, "Steuer" },
        { 11, "Frei1" },
        { 12, "Frei2" },
        { 13, "Frei3" },
        { 14, "MwSt (%)" },
        { 15, "MwSt(Währung)" },
        { 16, "Netto" },
        { 17, "Währung" },
        { 18, "Standort" },
        { 23, "Betrag" },
        { 24, "Buchungs-Nr." },
        { 25, "Kontoname" },
        { 26, "Stand" },
        { 28, "Status" },
        { 29, "Art" },
        { 30, "Haben" },
        { 31, "Soll" },
        { 32, "Dokumente" },
        { 33, "Empfänger+VWZ" },
        { 34, "Kennzeichnung" },
        { 36, "Kennzeichnung (Text)" },
        { 37, "Kontoauszugs-Nr." },
        { 38, "Betrag [€]" }
      };
    }
  }
}
