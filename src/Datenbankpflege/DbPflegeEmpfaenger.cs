/*
 * Brings recipient names and address references in line with the referenced addresses across
 * addresses, bookings, outgoing baskets, fuel receipts and appointments. Execute loads all five
 * lists in Prepare, then runs the corrections in a fixed order, with a progress step before each
 * one and one before the final log line. Bookings are corrected before baskets because
 * KorrigiereAusgangskorbEmpfaenger copies Buchung.Empfaenger, which the booking step has just
 * rewritten. Every changed record gets its own LogDb entry, and the summed count is logged at the
 * end.
 */
namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    using Rendazo.DalraNex.Services.PocoEntities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
    using Rendazo.DalraNex.LetsTrade.Constanten;
    
    public class DbPflegeEmpfaenger : DbPflegeItem
    {
        List<Adresse> _adressen;
        List<Buchung> _buchungen;
        List<Ausgangskorb> _koerbe;
        List<VDAutoBenzin> _tankbelege;
        List<Termin> _termine;

        public DbPflegeEmpfaenger(DbPflegeArgs args) : base(args)
        {
        }

        public override string Name
        {
            get { return "Empfänger werden geprüft"; }
        }

        public override int Steps
        {
            // Six, matching the StepProgress calls in Execute: one before each of the five
            // corrections and one before the summary log.
            get { return 6; }
        }

        public override bool Execute()
        {
            this.Prepare();

            this.Args.Utils.StepProgress();
            // Its count is logged inside the method and is not added to the total logged at the
            // end.
            this.KorrigiereAlsEmpfaengerVerwenden();

            this.Args.Utils.StepProgress();
            int count = this.KorrigiereBuchungsEmpfaenger();
            this.Args.Utils.ResetUserDaten("Buchungsverwaltung", "UpdateEmpfaenger");

            this.Args.Utils.StepProgress();
            // Must come after KorrigiereBuchungsEmpfaenger, because baskets copy the booking name
            // that step may have changed.
            count += this.KorrigiereAusgangskorbEmpfaenger();

            this.Args.Utils.StepProgress();
            count += this.KorrigiereTankbelege();

            this.Args.Utils.StepProgress();
            count += this.KorrigiereTermine();

            this.Args.Utils.StepProgress();
            // Logged even when the count is zero, unlike the address-flag line, which appears only
            // when addresses changed.
            this.Args.Utils.DoLog("{0} Empfängerzuordnungen", count);

            this.Cleanup();
            return true;
        }

        private void Prepare()
        {
            this._adressen = this.Args.Data.GetData<Adresse>().ToList();
            this.Args.Data.GetData<Bankverbindung>();
            this._buchungen = this.Args.Data.GetData<Buchung>().ToList();
            this._koerbe = this.Args.Data.GetData<Ausgangskorb>().ToList();
            this._tankbelege = this.Args.Data.GetData<VDAutoBenzin>().ToList();
            this._termine = this.Args.Data.GetData<Termin>().ToList();

            // The corrections below follow these navigations: Adresse.BankverbindungSet,
            // Buchung.Konto and Buchung.Adresse, Ausgangskorb.Buchung, and Termin.Adresse.
            this.Args.Data.CheckPreload<Buchung>(Buchung.PreloadDataAndAllNavigationSets);
            this.Args.Data.CheckPreload<Adresse>(Adresse.PreloadDataAndAllNavigationSets);
            this.Args.Data.CheckPreload<Ausgangskorb>(Ausgangskorb.PreloadDataAndAllNavigationSets);
            this.Args.Data.CheckPreload<Termin>(Termin.PreloadDataAndAllNavigationSets);
        }

        private void Cleanup()
        {
            this._adressen.Clear();
            this._buchungen.Clear();
            this._koerbe.Clear();
            this._tankbelege.Clear();
            this._termine.Clear();
        }

        private void KorrigiereAlsEmpfaengerVerwenden()
        {
            // Selects addresses whose flag is not true, including null, when at least one of their
            // bank details has the recipient flag set to true.
            List<Adresse> fehlerhafteAdressen =
                this._adressen.Where(
                    a => a.AlsEmpfaengerVerwenden != true && a.BankverbindungSet.Any(bv => bv.AlsEmpfaengerVerwenden == true))
                    .ToList();
            int count = fehlerhafteAdressen.Count;
            foreach(Adresse a in fehlerhafteAdressen)
            {
                a.AlsEmpfaengerVerwenden = true;
                this.Args.Utils.LogDb(a.AdresseID, "\"Als Empfänger verwenden\" für Adresse gesetzt", LogDBPflegeTyp.EmpfaengerZuordnungsPflege);
            }

            if(count > 0)
            {
                this.Args.Utils.DoLog("{0} Adressen \"Als Empfänger verwenden\"", count);
            }
        }

        private int KorrigiereBuchungsEmpfaenger()
        {
            // Only bookings with both an account and an address are checked; a booking named "X"
            // whose address is saved under "Y" is renamed to "Y".
            List<Buchung> fehlerhafteBuchungen =
                this._buchungen.Where(
                    b => b.Konto != null && b.Adresse != null && b.Empfaenger != b.Adresse.SpeichernUnter)
                    .ToList();

            int count = fehlerhafteBuchungen.Count;
            foreach(Buchung b in fehlerhafteBuchungen)
            {
                b.Empfaenger = b.Adresse.SpeichernUnter;
                this.Args.Utils.LogDb(b.BuchungID, "Empfängerbezeichnung in Buchung angepasst", LogDBPflegeTyp.EmpfaengerZuordnungsPflegeBuchung);
            }

            return count;
        }

        private int KorrigiereAusgangskorbEmpfaenger()
        {
            // A basket without a booking is skipped; the others take the booking's Empfaenger
            // exactly, as the != test compares the strings ordinally.
            List<Ausgangskorb> fehlerhafteKoerbe =
                this._koerbe.Where(
                    k => k.Buchung != null && k.AkEmpfName != k.Buchung.Empfaenger)
                    .ToList();

            int count = fehlerhafteKoerbe.Count;
            foreach(Ausgangskorb k in fehlerhafteKoerbe)
            {
                k.AkEmpfName = k.Buchung.Empfaenger;
                this.Args.Utils.LogDb(k.AusgangskorbID, "Empfängerbezeichnung in Ausgangskorb angepasst", LogDBPflegeTyp.EmpfaengerZuordnungsPflegeKorb);
            }

            return count;
        }

        private int KorrigiereTankbelege()
        {
            int count = 0;

            if(this._tankbelege.Any())
            {
                IEntityRepository<Adresse> repAdr = this.Args.Data.GetRepository<Adresse>();

                // Grouping by TankstelleID fetches each station address once; receipts whose ID is
                // null or 0 are excluded.
                List<IGrouping<int?, VDAutoBenzin>> fahrzeugTankstellen = this._tankbelege.Where(t => t.TankstelleID != null && t.TankstelleID != 0)
                    .GroupBy(t => t.TankstelleID).ToList();
                foreach(IGrouping<int?, VDAutoBenzin> fahrzeugGruppe in fahrzeugTankstellen)
                {
                    // The key cannot be null here because of the filter above, so
                    // GetValueOrDefault only unwraps it.
                    Adresse adresse = repAdr.GetById(fahrzeugGruppe.Key.GetValueOrDefault());
                    foreach(VDAutoBenzin vdAuto in fahrzeugGruppe)
                    {
                        // A station ID with no matching address is cleared; otherwise, the stored
                        // station name is synced to the address's SpeichernUnter.
                        if(adresse == null)
                        {
                            vdAuto.TankstelleID = null;
                            this.Args.Utils.LogDb(vdAuto.VDAutoBenzinID,
                                "TankstellenID zurückgesetzt", LogDBPflegeTyp.EmpfaengerTankbelege);
                            count++;
                        }
                        else
                        {
                            if(vdAuto.Tankstelle != adresse.SpeichernUnter)
                            {
                                vdAuto.SetTankstelleSafe(adresse.SpeichernUnter);
                                this.Args.Utils.LogDb(vdAuto.VDAutoBenzinID, "Tankstelle angepasst", LogDBPflegeTyp.EmpfaengerTankbelege);
                                count++;
                            }
                        }
                    }
                }

                // The second pass only clears AdresseID references to missing addresses, so one
                // receipt can add to the count in both passes.
                List<IGrouping<int?, VDAutoBenzin>> vdAutosAdressen = this._tankbelege.Where(t => t.AdresseID != null && t.AdresseID != 0)
                    .GroupBy(t => t.AdresseID).ToList();
                foreach(IGrouping<int?, VDAutoBenzin> fahrzeugGruppe in vdAutosAdressen)
                {
                    Adresse adresse = repAdr.GetById(fahrzeugGruppe.Key.GetValueOrDefault());
                    if(adresse == null)
                    {
                        foreach(VDAutoBenzin vdAuto in fahrzeugGruppe)
                        {
                            this.Args.Utils.LogDb(vdAuto.VDAutoBenzinID,
                                "AdresseID zurückgesetzt", LogDBPflegeTyp.EmpfaengerTankbelege);
                            vdAuto.AdresseID = null;
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        private int KorrigiereTermine()
        {
            // Uses a case-sensitive ordinal comparison, so "Meier" against "meier" is corrected,
            // and a null Empfaenger against a set name counts as different.
            List<Termin> fehlerhafteTermine =
                this._termine.Where(
                    t => t.Adresse != null && String.CompareOrdinal(t.Empfaenger, t.Adresse.SpeichernUnter) != 0).ToList();

            int count = fehlerhafteTermine.Count;
            foreach(Termin termin in fehlerhafteTermine)
            {
                termin.SetEmpfaengerSafe(termin.Adresse.SpeichernUnter);
                this.Args.Utils.LogDb(termin.TerminID, "Empfängerbezeichnung in Zahlungsverwaltung angepasst", LogDBPflegeTyp.EmpfaengerZuordnungsPflegeTerminen);
            }

            return count;
        }
    }
}
