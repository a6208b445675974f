/*
 * Maintenance task that clears the prognosis cache and the depot bookings cache, each resolved
 * from DataProviderContainer. A cache that resolves to null is skipped. The progress step and the
 * log message happen regardless, and Execute returns true.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    /// <summary>
    /// Pflegeaufgabe "Caches zurücksetzen".
    /// </summary>
    public class DbPflegeCache : DbPflegeItem
    {
        /// <summary>
        /// Name der Pflegeaufgabe.
        /// </summary>
        public override string Name
        {
            get { return "Prognose- und Depotcache zurücksetzen"; }
        }

        public DbPflegeCache(DbPflegeArgs args):base(args)
        {
        }

        /// <summary>
        /// Ausführung der Pflegeaufgabe.
        /// </summary>
        /// <returns> Ergebnis der Ausführung.</returns>
        public override bool Execute()
        {
            IPrognoseCache prognosisCache = DataProviderContainer.Resolve<IPrognoseCache>();
            prognosisCache?.Reset();

            IDepotBuchungenCache depotCache = DataProviderContainer.Resolve<IDepotBuchungenCache>();
            if (depotCache != null)
            {
                // The depot cache is reset only while stopped and is started again afterwards,
                // because Start is called unconditionally.
                depotCache.Stop();
                depotCache.Reset();
                depotCache.Start();
            }

            Args.Utils.StepProgress();
            Args.Utils.DoLog("Caches für Depot und Prognose wurden zurückgesetzt");
            return true;
        }

        /// <summary>
        /// Schritte der Pflegeaufgabe.
        /// </summary>
        public override int Steps
        {
            get { return 1; }
        }
    }
}
