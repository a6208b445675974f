/*
 * Checks and repairs split bookings (Buchung) and split scheduled entries (Termin), where a parent
 * carries the split category in KategorieID1 and its children hang off it. Execute loads both
 * tables into the lists `_buchungen` and `_termine`, runs ten checks in a fixed order, adds up the
 * number of changes each one returns, logs the total and clears the lists. The category checks run
 * before the amount, type and recipient checks, because those later checks select parents only by
 * KategorieID1 and so rely on the corrected markers. The two amount checks may add balancing
 * children, so they reload their list before the next step reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.BuchungsHelper;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Datenbankpflege {
  public class DbPflegeSplitts : DbPflegeItem {
    /// <summary>
    /// Filled by ReadBuchungen and replaced on each reload. Cleanup empties it but does not set it
    /// to null, so it is only usable between Prepare and Cleanup.
    /// </summary>
    private List<Buchung> _buchungen;
    private List<Termin> _termine;

    public DbPflegeSplitts(DbPflegeArgs args) : base(args) {
    }

    public override string Name {
      get { return "Splitbuchungen werden geprüft."; }
    }

    /// <summary>
    /// Always returns true. Each check returns how many entries it changed, and all of them write
    /// to the entities in memory only.
    /// </summary>
    public override bool Execute() {
      Prepare();

      // Schritt 1: Überprüfen ob Split-Eltern-Buchungen Konto-Informationen vom Split-Kind erhalten

      Args.Utils.StepProgress();
      // Runs first so that parents which lacked a KontoID already carry one before the other
      // checks run.
      int count = BuchungenCheckSplitparentWithoutKontoId();

      Args.Utils.StepProgress();
      count += BuchungenCheckSplittKategorie();

      Args.Utils.StepProgress();
      count += BuchungenCheckSonstigeKategorieBaeume();

      Args.Utils.StepProgress();
      count += BuchungenCheckSplittBetraege();

      Args.Utils.StepProgress();
      count += BuchungenCheckVorgangArt();

      Args.Utils.StepProgress();
      count += TermineCheckSplittKategorie();

      Args.Utils.StepProgress();
      count += TermineCheckSplittBetraege();

      Args.Utils.StepProgress();
      count += TermineCheckSplittEmpfaenger();

      Args.Utils.StepProgress();
      count += TermineCheckVorgangArt();

      Args.Utils.StepProgress();
      count += TermineCheckLiquidActive();

      //Die Splitbuchungen sollen jedesmal komplett neu aufgebaut werden.
      //Wenn der Pfleger also eh die Splitbuchungen behandelt, dann können sie auch komplett neu aufgebaut werden.
      Args.Utils.StepProgress();
      // Resetting this user setting makes the split bookings be rebuilt completely the next time,
      // as the comment above says.
      Args.Utils.ResetUserDaten("Buchungsverwaltung", "UpdateSplittBuchungen");

      Args.Utils.DoLog("{0} Splitbuchungen/Änderungen", count);

      Cleanup();

      return true;
    }

    /// <summary>
    /// Must equal the number of StepProgress calls in Execute (eleven), or the progress display will
    /// be off.
    /// </summary>
    public override int Steps {
      get { return 11; }
    }

    /// <summary>
    /// The lists are read before the preload checks run, so Prepare must come before any check uses
    /// navigation sets such as SplitSet or SplittBuchungSet.
    /// </summary>
    private void Prepare() {
      ReadBuchungen();
      ReadTermine();

      Args.Data.CheckPreload<Buchung>(Buchung.PreloadDataAndAllNavigationSets);
      Args.Data.CheckPreload<Termin>(Termin.PreloadDataAndAllNavigationSets);
    }

    private void Cleanup() {
      _buchungen.Clear();
      _termine.Clear();
    }

    private void ReadBuchungen() {
      _buchungen = Args.Data.GetData<Buchung>().ToList();
    }

    private void ReadTermine() {
      _termine = Args.Data.GetData<Termin>().ToList();
    }


    /// <summary>
    /// Works in two passes. The first pass takes the split marker off bookings that have no entries
    /// in SplitSet. The second pass sets the marker on the SplittHauptBuchung of every booking
    /// whose HauptSplit has a non-split Kategorie1.
    /// </summary>
    private int BuchungenCheckSplittKategorie() {
      int count = 0;

      foreach(var buchung in _buchungen.Where(b => b.KategorieID1 == Buchung.SplitKategorieID && !b.SplitSet.Any()).ToList()) {
        buchung.KategorieID1 = 0;
        Args.Utils.LogDb(buchung.BuchungID, "Kategorie Splitbuchung entfernt, da keine Splitbuchung vorhanden", LogDBPflegeTyp.Buchung);
        count++;
      }

      // ToList fixes the matches before anything changes, so a parent is updated, counted and
      // logged once for each matching child.
      foreach(var buchung in _buchungen.Where(b => b.HauptSplit?.Kategorie1 != null && b.HauptSplit.Kategorie1.KategorieID != Buchung.SplitKategorieID).ToList()) {
        buchung.SplittHauptBuchung.KategorieID1 = Buchung.SplitKategorieID;
        Args.Utils.LogDb(buchung.SplittHauptBuchung.BuchungID, "Kategorie auf Splitbuchung geändert", LogDBPflegeTyp.Buchung);
        count++;
      }

      return count;
    }

    private int BuchungenCheckSonstigeKategorieBaeume() {
      int count = 0;

      // A split parent may use only tree 1. A non-zero sum of the tree 2 to 5 IDs means at least
      // one of those trees is set, and the loop then zeroes all four.
      foreach(var buchung in _buchungen.Where(b => b.KategorieID1 == Buchung.SplitKategorieID && (b.KategorieId2NonNull + b.KategorieId3NonNull + b.KategorieId4NonNull + b.KategorieId5NonNull) != 0).ToList()) {
        buchung.KategorieID2 = 0;
        buchung.KategorieID3 = 0;
        buchung.KategorieID4 = 0;
        buchung.KategorieID5 = 0;
        Args.Utils.LogDb(buchung.BuchungID, "Kategorie Keine bei Baum 2-5 gesetzt, da Splitbuchung", LogDBPflegeTyp.Buchung);
        count++;
      }

      return count;
    }

    private int BuchungenCheckSplittBetraege() {
      int count = 0;
      bool recheck = false;
      // The validator runs two checks on each split parent. A false from CheckSingleSplit is
      // logged as a created or adjusted balancing booking and triggers a reload. A false from
      // CheckSingleSplitKonsistenz is logged as adjusted child details. One parent can add 2 to
      // the count.
      var validator = new SplitBookingValidator(Args.Data.UnitOfWork);

      foreach(var buchung in _buchungen.Where(b => b.KategorieID1 == Buchung.SplitKategorieID).ToList()) {
        if(!validator.CheckSingleSplit(buchung)) { // Check Total
          count++;
          Args.Utils.LogDb(buchung.BuchungID, "Split-Ausgleichsbuchung erstellt oder angepasst", LogDBPflegeTyp.Buchung);
          recheck = true; // So-Buchungen zur View hinzugefügt --- neu einlesen zum Abschluss
        }

        if(!validator.CheckSingleSplitKonsistenz(buchung)) {
          count++;
          Args.Utils.LogDb(buchung.BuchungID, "Details (Empfänger/Datum) der Splitbuchungen an Hauptbuchung angepasst", LogDBPflegeTyp.Buchung);
        }
      }

      // Replaces `_buchungen` so that BuchungenCheckVorgangArt, which runs next, also sees
      // balancing bookings added by the validator.
      if(recheck) {
        ReadBuchungen(); // SO-Bu in View geworfen
      }

      return count;
    }

    /// <summary>
    /// Copies Art and Vorgang from each split parent to every child in SplittBuchungSet. A child
    /// counts once even if both values differ, and nothing is written to the log.
    /// </summary>
    private int BuchungenCheckVorgangArt() {
      int count = 0;

      foreach(var parent in _buchungen.Where(b => b.KategorieID1 == Buchung.SplitKategorieID).ToList()) {
        foreach(var child in parent.SplittBuchungSet) {
          if(parent.Art != child.Art || parent.Vorgang != child.Vorgang) {
            child.Art = parent.Art;
            child.Vorgang = parent.Vorgang;
            count++;
          }
        }
      }

      return count;
    }

    /// <summary>
    /// Groups the bookings by SplittID, with the group key taken as the parent's BuchungID. If the
    /// parent has no KontoID, it takes the KontoID of the first child in list order. For example,
    /// parent 7 with children of KontoID 3 and 5 gets 3. The parent and all its children are then
    /// set to BuchungsTyp.Konto, and each repaired group counts 1.
    /// </summary>
    private int BuchungenCheckSplitparentWithoutKontoId() {
      int count = 0;

      var splitGroups = _buchungen
        .Where(b => b.SplittID != null)
        .GroupBy(b => b.SplittID);

      foreach(var splitGroup in splitGroups) {
        var firstChild = splitGroup.FirstOrDefault();

        // A linear search per group. A group whose parent is not in the list is skipped.
        var master = _buchungen.FirstOrDefault(b => b.BuchungID == splitGroup.Key);
        if(master == null) continue;
        if(master.KontoID != null) continue;

        if(firstChild == null) continue;
        if(firstChild.KontoID == null) continue;

        master.KontoID = firstChild.KontoID;
        master.BuchungstypEnum = Rendazo.DalraNex.Services.Base.Enums.BuchungsTyp.Konto;

        foreach(var sp in splitGroup) {
          sp.BuchungstypEnum = Rendazo.DalraNex.Services.Base.Enums.BuchungsTyp.Konto;
        }

        count++;
      }

      return count;
    }

    /// <summary>
    /// Does the same as BuchungenCheckSplittKategorie for Termin, using SplitSet, HauptSplit and
    /// HauptSplittTermin.
    /// </summary>
    private int TermineCheckSplittKategorie() {
      int count = 0;

      foreach(var termin in _termine.Where(t => t.KategorieID1 == Buchung.SplitKategorieID && !t.SplitSet.Any()).ToList()) {
        termin.KategorieID1 = 0;
        Args.Utils.LogDb(termin.TerminID, "Kategorie Splitbuchung entfernt, da keine Splitbuchung vorhanden", LogDBPflegeTyp.Termin);
        count++;
      }

      foreach(var termin in _termine.Where(t => t.HauptSplit?.Kategorie1 != null && t.HauptSplit.Kategorie1.KategorieID != Buchung.SplitKategorieID).ToList()) {
        termin.HauptSplittTermin.KategorieID1 = Buchung.SplitKategorieID;
        Args.Utils.LogDb(termin.HauptSplittTermin.TerminID, "Kategorie auf Splitbuchung geändert", LogDBPflegeTyp.Termin);
        count++;
      }

      return count;
    }

    /// <summary>
    /// Makes each split parent's Betrag equal the sum of its children, treating a null amount as 0.
    /// For example, a parent of 100 with children of 60 and 30 gives diff 10. Children of 70 and 40
    /// give diff -10.
    /// </summary>
    private int TermineCheckSplittBetraege() {
      int count = 0;
      bool recheck = false;

      // Ausgleichsbuchung auf Hauptbuchung erstellen

      foreach(var termin in _termine.Where(t => t.KategorieID1 == Buchung.SplitKategorieID).ToList()) {
        decimal sum = termin.SplittTerminSet.Sum(t => t.Betrag ?? 0);
        decimal diff = (termin.Betrag ?? 0) - sum;

        // Differences up to 0.001 are treated as rounding and left alone.
        if(Math.Abs(diff) > 0.001m) {
          count++;

          // Chooses the child that absorbs the difference in this order: the last child with the
          // balancing Verwendungszweck, then the last child with all five category IDs null or
          // zero, and only then a new child.
          Termin ausgleich = termin.SplittTerminSet.LastOrDefault(t => t.Verwendungszweck == DalraNexKonstanten.SplitausgleichsbuchungsVwz);
          if(ausgleich == null) {
            ausgleich = termin.SplittTerminSet.LastOrDefault(t => (t.KategorieID1.GetValueOrDefault() + t.KategorieID2.GetValueOrDefault() + t.KategorieID3.GetValueOrDefault() + t.KategorieID4.GetValueOrDefault() + t.KategorieID5.GetValueOrDefault()) == 0);
            if(ausgleich == null) {
              // The new child starts at Betrag 0, so the addition below sets it to exactly diff.
              ausgleich = CreateTerminAusgleich(termin);
            }
          }

          ausgleich.Betrag = (ausgleich.Betrag ?? 0) + diff;
          Args.Utils.LogDb(termin.TerminID, "Split-Ausgleichsbuchung erstellt oder angepasst", LogDBPflegeTyp.Termin);
          recheck = true;
        }
      }

      // Reloads `_termine` so the recipient, type and liquidity checks that follow read a fresh
      // list from Args.Data.
      if(recheck) {
        ReadTermine();
      }

      return count;
    }

    /// <summary>
    /// Builds a balancing child as a copy of the parent. It clears TerminID and SSMA_TimeStamp,
    /// links the child to the parent through HauptSplittTermin and sets all category trees to 0.
    /// The balancing Verwendungszweck and the zero categories let TermineCheckSplittBetraege find
    /// this child again on later runs instead of creating another one.
    /// </summary>
    private Termin CreateTerminAusgleich(Termin termin) {
      var rep = Args.Data.GetRepository<Termin>();
      var ausgl = rep.CreateObject();

      termin.CopyTo(ausgl);
      ausgl.TerminID = 0;
      ausgl.SSMA_TimeStamp = null;
      ausgl.Betrag = 0m;
      ausgl.Verwendungszweck = DalraNexKonstanten.SplitausgleichsbuchungsVwz;
      ausgl.HauptSplittTermin = termin;

      ausgl.KategorieID1 = 0;
      ausgl.KategorieID2 = 0;
      ausgl.KategorieID3 = 0;
      ausgl.KategorieID4 = 0;
      ausgl.KategorieID5 = 0;

      rep.Add(ausgl);
      return ausgl;
    }

    /// <summary>
    /// Copies the recipient fields and KontoID from the parent to any child where at least one of
    /// them differs. Each child counts once, however many fields changed.
    /// </summary>
    private int TermineCheckSplittEmpfaenger() {
      int count = 0;

      foreach(var master in _termine.Where(t => t.KategorieID1 == Buchung.SplitKategorieID).ToList()) {
        foreach(var splittTermin in master.SplittTerminSet.Where(sp => sp.EmpfAdresseID != master.EmpfAdresseID || sp.Empfaenger != master.Empfaenger || sp.EmpfKontonummer != master.EmpfKontonummer || sp.EmpfBLZ != master.EmpfBLZ || sp.KontoID != master.KontoID).ToList()) {
          count++;
          splittTermin.Empfaenger = master.Empfaenger;
          splittTermin.EmpfAdresseID = master.EmpfAdresseID;
          splittTermin.EmpfKontonummer = master.EmpfKontonummer;
          splittTermin.EmpfBLZ = master.EmpfBLZ;
          splittTermin.KontoID = master.KontoID;
          Args.Utils.LogDb(splittTermin.TerminID, "Split-Empfänger angepasst", LogDBPflegeTyp.Termin);
        }
      }

      return count;
    }

    /// <summary>
    /// Copies Location and Type from the parent. The change flag makes a child count once even when
    /// both values differed.
    /// </summary>
    private int TermineCheckVorgangArt() {
      int count = 0;

      foreach(var parent in _termine.Where(t => t.KategorieID1 == Buchung.SplitKategorieID).ToList()) {
        foreach(var child in parent.SplittTerminSet) {
          bool change = false;
          if(parent.Location != child.Location) {
            child.Location = parent.Location;
            change = true;
          }

          if(parent.Type != child.Type) {
            child.Type = parent.Type;
            change = true;
          }

          if(change) {
            count++;
          }
        }
      }

      return count;
    }

    /// <summary>
    /// Copies LiquidActive from each split parent to its children, counting each child that
    /// changed, without a log entry.
    /// </summary>
    private int TermineCheckLiquidActive() {
      int count = 0;

      foreach(var parent in _termine.Where(t => t.KategorieID1 == Buchung.SplitKategorieID).ToList()) {
        foreach(var child in parent.SplittTerminSet) {
          if(parent.LiquidActive != child.LiquidActive) {
            child.LiquidActive = parent.LiquidActive;
            count++;
          }
        }
      }

      return count;
    }
  }
}
