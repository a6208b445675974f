/*
 * Repairs accounts and their bookings in one maintenance pass. Execute loads all accounts and
 * bookings into shared lists, deletes bookings with no account, and deletes scheduled bookings
 * that have no outbox entry. It then recalculates every account balance, resets a stored user
 * setting, recomputes home-currency amounts of split bookings and empties the lists. Prepare must
 * run first because every helper reads _konten, _buchungen or _repBuchung. The five StepProgress
 * calls match Steps, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using System.Data.Entity;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeKonten : DbPflegeItem
    {
        /// <summary>
        /// Counts orphan bookings deleted plus non-online balances corrected, and is reported once
        /// after the balance pass; deleted scheduled bookings are counted separately.
        /// </summary>
        private int _anzahl;
        private List<Konto> _konten;
        private IEntityRepository<Buchung> _repBuchung;
        /// <summary>
        /// Snapshot of all bookings taken in Prepare; deleting through _repBuchung does not remove
        /// entries from this list.
        /// </summary>
        private List<Buchung> _buchungen;

        public DbPflegeKonten(DbPflegeArgs args) : base(args)
        {
        }

        public override string Name
        {
            get { return "Konten werden geprüft."; }
        }

        public override bool Execute()
        {
            Prepare();
            Args.Utils.StepProgress();
            // Reset on every run so a repeated Execute on the same instance starts from zero.
            _anzahl = 0;

            LoescheBuchungsLeichen();
            Args.Utils.StepProgress();

            LoescheAusgangskorbBuchungsLeichen();
            Args.Utils.StepProgress();

            BerechneKontostaendeUndWaehrungen();
            Args.Utils.DoLog("{0} Kontenzuordnungen/Kontostände", _anzahl);
            Args.Utils.StepProgress();

            Args.Utils.ResetUserDaten("Buchungsverwaltung", "RecalcBookings");
            SetHauswaehrungFuerSplittbuchungen();
            Args.Utils.StepProgress();

            Cleanup();

            return true;
        }

        public override int Steps
        {
            get { return 5; }
        }

        private void Prepare()
        {
            _konten = Args.Data.GetData<Konto>().ToList();
            _repBuchung = Args.Data.GetRepository<Buchung>();
            _buchungen = Args.Data.GetData<Buchung>().ToList();
            Args.Data.CheckPreload<Konto>(Konto.PreloadDataAndAllNavigationSets);
        }

        private void Cleanup()
        {
            _konten.Clear();
            _repBuchung = null;
            _buchungen.Clear();
        }

        private void BerechneKontostaendeUndWaehrungen()
        {
            foreach (var konto in _konten)
            {
                var kontostandOld = konto.Kontostand;
                // Every account is recalculated, online ones included; for online accounts only
                // the log entry and the counter are skipped.
                konto.CalculateAccountBalance(false);

                if (konto.IsOnlineKonto) continue;
                if (kontostandOld != konto.Kontostand)
                {
                    Args.Utils.LogDb(konto.KontoID, @"Kontostand korrigiert",
                        LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBookingUpdated);
                    _anzahl++;
                }
            }
        }

        private void SetHauswaehrungFuerSplittbuchungen()
        {
            // Only bookings with a SplittID get their home-currency amounts recomputed.
            foreach (
                var buchung in _buchungen.Where((b) => b.SplittID != null).ToList())
            {
                buchung.SetHauswaehrungsBetraege();
            }
        }

        private void LoescheBuchungsLeichen()
        {
            // Depot bookings are exempt, so only bookings of any other type with no account are
            // removed; ToList takes the set before the loop starts deleting.
            foreach (
                var buchung in _buchungen.Where((b) => (b.Konto == null && b.BuchungstypEnum != BuchungsTyp.Depotbuchung)).ToList())
            {
                try
                {
                    var id = buchung.BuchungID;
                    // A booking already deleted, or marked for deletion but not yet saved, is not
                    // deleted again, yet it is still logged and counted.
                    if (!buchung.IsDeleted && !buchung.IsDeletedNotYetSaved)
                    {
                        _repBuchung.Delete(buchung);
                    }

                    Args.Utils.LogDb(id, @"Buchung ohne Kontenzuordnung gelöscht",
                        LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBookingDeleted);
                    _anzahl++;
                }
                catch (Exception ex)
                {
                    // A failure on one booking is logged and the loop goes on; that booking is
                    // then neither written to the maintenance log nor counted.
                    DefaultLogging.Log(ex);
                }
            }
        }

        private void LoescheAusgangskorbBuchungsLeichen()
        {
            var terminBuchungen =
                _buchungen.Where(
                    (b) =>
                        b.BuchungstypEnum == BuchungsTyp.Terminbuchung &&
                        !b.AusgangskorbSet.Any()).ToList();
            int count = 0;
            foreach (var buchung in terminBuchungen)
            {
                // Split parts are deleted only together with their main booking: if main booking M
                // still has an outbox entry, its part S without one is skipped because M is not in
                // terminBuchungen; if M is in the list too, S is deleted as well.
                if (buchung.SplittHauptBuchung != null && !terminBuchungen.Contains(buchung.SplittHauptBuchung))
                    continue;

                try
                {
                    var id = buchung.BuchungID;
                    if (!buchung.IsDeleted && !buchung.IsDeletedNotYetSaved)
                    {
                        _repBuchung.Delete(buchung);
                    }

                    Args.Utils.LogDb(id, @"Buchung ohne Ausgangskorbzuordnung gelöscht",
                        LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBookingDeleted);
                    count++;
                }
                catch (Exception ex)
                {
                    DefaultLogging.Log(ex);
                }
            }

            // Reported apart from _anzahl, even when zero.
            Args.Utils.DoLog("{0} Fehlerhafte Terminbuchungen", count);
        }
    }
}
