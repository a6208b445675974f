using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    /// <summary>
    /// Pflegeaufgabe "Depots prüfen".
    /// </summary>
    public class DbPflegeDepotBuchungen : DbPflegeItem
    {
        List<Buchung> _buchungen;

        public DbPflegeDepotBuchungen(DbPflegeArgs args):base(args)
        {
        }

        /*--- public methods --------------------------------------------------------------------------------------------*/

        /// <summary>
        /// Ausführung der Pflegeaufgabe.
        /// </summary>
        /// <returns> Ergebnis der Ausführung.</returns>
        public override bool Execute()
        {
            // Loads every booking into memory. The progress bar is advanced twice here, as Steps
            // reports.
            Prepare();
            Args.Utils.StepProgress();

            int depotBookings = DeleteDepotBookings();

            Args.Utils.StepProgress();
            Args.Utils.DoLog("{0} Depotbuchungen", depotBookings);

            Cleanup();

            return true;
        }

        /// <summary>
        /// Schritte der Pflegeaufgabe.
        /// </summary>
        public override int Steps
        {
            get { return 2; }
        }

        /// <summary>
        /// Name der Pflegeaufgabe.
        /// </summary>
        public override string Name
        {
            get { return "Depots werden geprüft;"; }
        }

        void Prepare()
        {
            _buchungen = Args.Data.GetData<Buchung>().ToList();
        }

        void Cleanup()
        {
            _buchungen.Clear();
        }

        int DeleteDepotBookings()
        {
            IEntityRepository<Buchung> buchungRepo = Args.Data.GetRepository<Buchung>();
            // Removes bookings whose account is a securities depot; bookings without an account
            // are kept. The query is deferred, so it is evaluated twice, once for Count and once
            // for the loop.
            var depotBookings = _buchungen.Where(delegate(Buchung b) { return b.Konto != null && b.Konto.IsWertpapierDepot; });
            int count = depotBookings.Count();
            foreach (Buchung buchung in depotBookings)
            {
                buchungRepo.Delete(buchung);
            }

            return count;
        }
    }
}
