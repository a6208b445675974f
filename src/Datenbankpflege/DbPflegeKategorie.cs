/*
 * Repairs the category assignments that belong to one category tree (Baum). Any Buchung or Termin
 * whose slot for this tree points at a category of a different tree is moved to the category of
 * this tree with the same name. If no such category exists, the slot is reset to the category with
 * ID 0. For trees flagged IstSteuer, IstUmsatzsteuer or IstUeberschuss, category names are also
 * reset to those of the KategorieMuster rows with the same Ident and Typ. Execute runs Prepare,
 * which loads in-memory lists and the tree's own row, then the checks, which change the loaded
 * entities and return how many records they touched, then Cleanup, which empties the lists.
 */
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    /// <summary>
    /// Überprüfung einer Kategorie
    /// </summary>
    public class DbPflegeKategorie : DbPflegeItem
    {
        /// <summary>
        /// Tree under check. It is replaced in Prepare by the row from this run's repository when
        /// one is found, and set to null by Cleanup, so an instance supports a single Execute run.
        /// </summary>
        private Baum _baum;
        /// <summary>
        /// The lists below are null until Prepare fills them with ToList snapshots and are emptied
        /// by Cleanup. The checks search and change only these snapshots and the entities they
        /// hold, not fresh queries.
        /// </summary>
        private List<Kategorie> _kategorien;
        private List<Buchung> _buchungen;
        private List<Termin> _termine;
        private List<KategorieMuster> _musterkategorien;

        /// <summary>
        /// BaumName is captured in the constructor, so Name keeps working after Cleanup has cleared
        /// _baum.
        /// </summary>
        public override string Name
        {
            get { return string.Format(System.Globalization.CultureInfo.CurrentCulture, "Kategorieprüfung {0}",BaumName); }
        }

        /// <summary>
        /// Bezeichnung des geprüften Baums
        /// </summary>
        public string BaumName { get; private set; }

        /// <summary>
        /// ctor.
        /// </summary>
        public DbPflegeKategorie(DbPflegeArgs args, Baum baum)
            : base(args)
        {
            _baum = baum;
            SetName();
        }

        /// <summary>
        /// Diese Methode führt die Datenbankpflege durch
        /// </summary>
        /// <returns>true bei Erfolg, false bei Misserfolg</returns>
        public override bool Execute()
        {
            // Prepare must run first, because every check below reads the lists and the re-fetched
            // _baum it sets.
            Prepare();

            // Three StepProgress calls always happen and a fourth only for the fixed-name trees,
            // so Steps (4) is the largest number of steps one run reports.
            Args.Utils.StepProgress();
            int anzahl = 0;
            anzahl += CheckBuchungenKategorieUndBaum();
            Args.Utils.StepProgress();
            anzahl += CheckTermineKategorieUndBaum();
            Args.Utils.StepProgress();
            // Only trees with one of these three flags have their category names compared against
            // KategorieMuster. For other trees, anzahl counts only the reassigned slots.
            if (_baum.IstSteuer || _baum.IstUmsatzsteuer || _baum.IstUeberschuss)
            {
                anzahl += CheckKategorienamenFuerFixeBaeume();
                Args.Utils.StepProgress();
            }
            // The total mixes both kinds of change. For example, 2 moved Buchung slots, 1 reset
            // Termin slot and 3 renamed categories are logged as 6.
            Args.Utils.DoLog("{0} Kategoriezuordnungen ({1})", anzahl, BaumName);

            // The result is true whenever the checks finish, whatever anzahl is.
            Cleanup();

            return true;
        }

        /// <summary>
        /// Anzahl der Prüfungsschritte für die Datenbankpflege
        /// </summary>
        public override int Steps
        {
            // This is a fixed upper bound that matches the maximum number of StepProgress calls in
            // Execute, not the count of a particular run.
            get { return 4; }
        }

        /// <summary>
        /// bereitet den Lauf vor
        /// </summary>
        private void Prepare()
        {
            // Each list is materialised once, so all three checks see the same set of rows for the
            // whole run.
            _kategorien = Args.Data.GetData<Kategorie>().ToList();
            _buchungen = Args.Data.GetData<Buchung>().ToList();
            _termine = Args.Data.GetData<Termin>().ToList();
            _musterkategorien = Args.Data.GetData<KategorieMuster>().ToList();
            // The tree handed in may come from another unit of work; its own row here is the one
            // whose categories are renamed and saved.
            _baum = Args.Data.GetRepository<Baum>().GetById(_baum.BaumID) ?? _baum;

            // The checks walk navigation properties (Kategorie1 to Kategorie5 on Buchung and
            // Termin, KategorieSet on Baum), which these preload calls name for each entity type.
            Args.Data.CheckPreload<Baum>(Baum.PreloadDataAndAllNavigationSets);
            Args.Data.CheckPreload<Kategorie>(Kategorie.PreloadDataAndAllNavigationSets);
            Args.Data.CheckPreload<Buchung>(Buchung.PreloadDataAndAllNavigationSets);
            Args.Data.CheckPreload<Termin>(Termin.PreloadDataAndAllNavigationSets);
        }

        /// <summary>
        /// räumt den Lauf auf
        /// </summary>
        private void Cleanup()
        {
            // Only the lists are emptied; the entities changed during the run are left as they
            // are.
            _kategorien.Clear();
            _buchungen.Clear();
            _termine.Clear();
            _musterkategorien.Clear();
            _baum = null;
        }

        /// <summary>
        /// setzt den Namen der Datenbankpflege
        /// </summary>
        private void SetName()
        {
            // This reads the tree passed to the constructor, before Prepare may swap in the
            // repository row, so the label comes from that object.
            BaumName = _baum.Baumbezeichnung;
        }

        /// <summary>
        /// Prüft die dem Baum zugeordneten Buchungen
        /// </summary>
        /// <returns>Anzahl der Datensätze</returns>
        private int CheckBuchungenKategorieUndBaum()
        {
            // Counts every mismatched Buchung, whether it was remapped or reset.
            int anzahl = 0;
            
            //Unkategorisiert - Kategorie
            Kategorie nullKategorie = _kategorien.FirstOrDefault(k => k.KategorieID == 0);

            // TreeEnum decides which of the five category slots on a Buchung this tree governs.
            // Only that slot is examined.
            switch (_baum.TreeEnum)
            {
                case CategoryTrees.Kategorie1:
                    // A slot is mismatched when it holds a category whose BaumID is positive and
                    // differs from this tree's ID. Empty slots and categories with BaumID 0 or
                    // below are never touched. ToList fixes the matching set before any slot is
                    // reassigned.
                    foreach (var buchung in _buchungen.Where(b => b.Kategorie1 != null && b.Kategorie1.BaumID > 0 && b.Kategorie1.BaumID != _baum.BaumID).ToList())
                    {
                        // The counter goes up before the lookup, so reset and remapped records
                        // count the same.
                        anzahl++;
                        // The replacement is found by exact, case-sensitive name within this tree,
                        // and the first match wins if names repeat. For slot 1 the Buchung's
                        // Kategoriename is compared. For example, with BaumID 7, a slot holding a
                        // category of tree 3 whose name is found in tree 7 under ID 42 is switched
                        // to ID 42.
                        Kategorie k1 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == buchung.Kategoriename);
                        // With no same-named category in this tree, the slot falls back to the
                        // category with ID 0. If the lists hold no category with ID 0,
                        // nullKategorie is null and the slot is set to null.
                        if (k1 == null)
                        {
                            // The message is built before the slot is reassigned, so it reads
                            // KategorieID1 as it stands when the mismatch is found.
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Buchung zurückgesetzt, da nicht vorhanden", BaumName, buchung.KategorieID1), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie1 = nullKategorie;
                        }
                        else
                        {
                            // Logs the old and new category IDs against BuchungID under
                            // LogDBPflegeTyp.Buchungen before switching the slot.
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, buchung.KategorieID1, k1.KategorieID), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie1 = k1;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie2:
                    // Slots 2 to 5 repeat the slot 1 logic, but match on Kategorie2Name to
                    // Kategorie5Name and log KategorieID2 to KategorieID5.
                    foreach (var buchung in _buchungen.Where(b => b.Kategorie2 != null && b.Kategorie2.BaumID > 0 && b.Kategorie2.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k2 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == buchung.Kategorie2Name);
                        if (k2 == null)
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Buchung zurückgesetzt, da nicht vorhanden", BaumName, buchung.KategorieID2), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie2 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, buchung.KategorieID2, k2.KategorieID), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie2 = k2;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie3:
                    foreach (var buchung in _buchungen.Where(b => b.Kategorie3 != null && b.Kategorie3.BaumID > 0 && b.Kategorie3.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k3 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == buchung.Kategorie3Name);
                        if (k3 == null)
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Buchung zurückgesetzt, da nicht vorhanden", BaumName, buchung.KategorieID3), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie3 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, buchung.KategorieID3, k3.KategorieID), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie3 = k3;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie4:
                    foreach (var buchung in _buchungen.Where(b => b.Kategorie4 != null && b.Kategorie4.BaumID > 0 && b.Kategorie4.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k4 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == buchung.Kategorie4Name);
                        if (k4 == null)
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Buchung zurückgesetzt, da nicht vorhanden", BaumName, buchung.KategorieID4), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie4 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, buchung.KategorieID4, k4.KategorieID), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie4 = k4;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie5:
                    foreach (var buchung in _buchungen.Where(b => b.Kategorie5 != null && b.Kategorie5.BaumID > 0 && b.Kategorie5.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k5 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == buchung.Kategorie5Name);
                        if (k5 == null)
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Buchung zurückgesetzt, da nicht vorhanden", BaumName, buchung.KategorieID5), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie5 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(buchung.BuchungID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, buchung.KategorieID5, k5.KategorieID), LogDBPflegeTyp.Buchungen);
                            buchung.Kategorie5 = k5;
                        }
                    }
                    break;
                // Any other TreeEnum value leaves every Buchung unchanged and yields 0.
                default:
                    //wird nicht verarbeitet
                    break;
            }
            // This count is added to Execute's running total.
            return anzahl;
        }
        
        /// <summary>
        /// Prüft die dem Baum zugeordneten Termine
        /// </summary>
        /// <returns>Anzahl der Datensätze</returns>
        private int CheckTermineKategorieUndBaum()
        {
            // This check works like the Buchung check, but on the Termin list. Its log entries use
            // TerminID and LogDBPflegeTyp.Zahlungsverwaltung.
            int anzahl = 0;

            //Unkategorisiert - Kategorie
            Kategorie nullKategorie = _kategorien.FirstOrDefault(k => k.KategorieID == 0);

            // The same TreeEnum-to-slot mapping as for Buchung applies, so both record kinds are
            // repaired for the same slot in one run.
            switch (_baum.TreeEnum)
            {
                case CategoryTrees.Kategorie1:
                    // Mismatched means a positive BaumID that differs from this tree's ID, and the
                    // set is fixed by ToList before reassignment.
                    foreach (var termin in _termine.Where(b => b.Kategorie1 != null && b.Kategorie1.BaumID > 0 && b.Kategorie1.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        // The replacement is looked up by Kategorie1Name within this tree, and the
                        // first exact match is taken.
                        Kategorie k1 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == termin.Kategorie1Name);
                        if (k1 == null)
                        {
                            // The fallback is the category with ID 0, which may be null if that
                            // row is not in the list. The old ID is read for the message before
                            // the slot changes.
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Zahlungsverwaltung zurückgesetzt, da nicht vorhanden", BaumName, termin.KategorieID1), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie1 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, termin.KategorieID1, k1.KategorieID), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie1 = k1;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie2:
                    foreach (var termin in _termine.Where(b => b.Kategorie2 != null && b.Kategorie2.BaumID > 0 && b.Kategorie2.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k2 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == termin.Kategorie2Name);
                        if (k2 == null)
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Zahlungsverwaltung zurückgesetzt, da nicht vorhanden", BaumName, termin.KategorieID2), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie2 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, termin.KategorieID2, k2.KategorieID), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie2 = k2;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie3:
                    foreach (var termin in _termine.Where(b => b.Kategorie3 != null && b.Kategorie3.BaumID > 0 && b.Kategorie3.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k3 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == termin.Kategorie3Name);
                        if (k3 == null)
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Zahlungsverwaltung zurückgesetzt, da nicht vorhanden", BaumName, termin.KategorieID3), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie3 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, termin.KategorieID3, k3.KategorieID), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie3 = k3;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie4:
                    foreach (var termin in _termine.Where(b => b.Kategorie4 != null && b.Kategorie4.BaumID > 0 && b.Kategorie4.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k4 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == termin.Kategorie4Name);
                        if (k4 == null)
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Zahlungsverwaltung zurückgesetzt, da nicht vorhanden", BaumName, termin.KategorieID4), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie4 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, termin.KategorieID4, k4.KategorieID), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie4 = k4;
                        }
                    }
                    break;
                case CategoryTrees.Kategorie5:
                    foreach (var termin in _termine.Where(b => b.Kategorie5 != null && b.Kategorie5.BaumID > 0 && b.Kategorie5.BaumID != _baum.BaumID).ToList())
                    {
                        anzahl++;
                        Kategorie k5 = _kategorien.FirstOrDefault(k => k.BaumID == _baum.BaumID && k.Kategoriename == termin.Kategorie5Name);
                        if (k5 == null)
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} in Zahlungsverwaltung zurückgesetzt, da nicht vorhanden", BaumName, termin.KategorieID5), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie5 = nullKategorie;
                        }
                        else
                        {
                            Args.Utils.LogDb(termin.TerminID, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0}-Kategorie mit ID {1} zu ID {2} geändert, um Baumzuordnung zu korrigieren", BaumName, termin.KategorieID5, k5.KategorieID), LogDBPflegeTyp.Zahlungsverwaltung);
                            termin.Kategorie5 = k5;
                        }
                    }
                    break;
                // Other TreeEnum values change no Termin.
                default:
                    //wird nicht verarbeitet
                    break;
            }
            // Every mismatched Termin is counted, whether reset or remapped.
            return anzahl;
        }

        /// <summary>
        /// Prüft den Kategorienamen für fixe Bäume
        /// </summary>
        /// <returns>Anzahl der Datensätze</returns>
        private int CheckKategorienamenFuerFixeBaeume()
        {
            // Counts only categories whose name was actually overwritten.
            int anzahl = 0;

            // Only patterns whose Typ equals the tree's Typ are candidates, so patterns of other
            // tree types never rename these categories.
            var muster = _musterkategorien.Where(m => m.Typ == _baum.Typ).ToList();
            // Walks the categories reachable from the tree row chosen in Prepare, not the
            // _kategorien snapshot.
            foreach (var kat in _baum.KategorieSet)
            {
                // Pattern and category are paired by Ident. A category with no pattern of that
                // Ident keeps its name, and if several patterns share an Ident, the first is used.
                var m = muster.FirstOrDefault(m1 => m1.Ident == kat.Ident);
                // Names are compared exactly, so a difference only in case also triggers a rename.
                // For example, pattern Ident 5 named "Miete" and category Ident 5 named "miete"
                // results in a rename, and anzahl becomes 1.
                if ((m != null) && m.Kategoriename != kat.Kategoriename)
                {
                    // Logged against the KategorieID under LogDBPflegeTyp.Kategorien, with the
                    // tree's BaumTyp in the text. The new name is not part of the message.
                    Args.Utils.LogDb(kat.KategorieID, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}-Kategorie mit ID {2}, Name korrigiert ", BaumName, _baum.BaumTyp, kat.KategorieID), LogDBPflegeTyp.Kategorien);
                    // Only the name is copied from the pattern; Ident and ID stay as they are.
                    kat.Kategoriename = m.Kategoriename;
                    anzahl++;
                }
            }

            // Execute adds this count to the total only for the flagged trees.
            return anzahl;
        }
    }
}
