/*
 * Deletes budget records left without references in three passes: budget details without a budget,
 * budget assignments with neither budget nor category, and then budgets with neither details nor
 * assignments. Each pass returns how many records it deleted. Execute sums these counts and writes
 * a summary line only when the sum is above zero. The three StepProgress calls match Steps, which
 * returns 3.
 */
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeLeichen : DbPflegeItem
    {
        public DbPflegeLeichen(DbPflegeArgs args) : base(args)
        {
        }

        public override string Name
        {
            get { return "Datenbanksätze ohne Bezug."; }
        }

        public override int Steps
        {
            get { return 3; }
        }

        public override bool Execute()
        {
            var count = 0;
            // Details and assignments are cleaned before budgets, so the budget pass runs after
            // those deletions have been issued.
            count += CheckBudgetDetail();
            Args.Utils.StepProgress();
            count += CheckBudgetZuordnung();
            Args.Utils.StepProgress();
            count += CheckBudget();
            Args.Utils.StepProgress();

            if (count > 0)
            {
                Args.Utils.DoLog("{0} Datenbanksätze ohne Bezug gelöscht", count); 
            }

            return true;
        }

        private int CheckBudgetDetail()
        {
            var count = 0;
            var repBudgetDetail = Args.Data.GetRepository<BudgetDetail>();
            // ToList fixes the set of orphans before the loop deletes from the same repository.
            var leichen = repBudgetDetail.Where(b => b.BudgetID == null).ToList();
            foreach (var leiche in leichen)
            {
                repBudgetDetail.Delete(leiche);
                count++;

                Args.Utils.LogDb(leiche.BudgetDetailID,
                    "Budgetdetail gelöscht, da ohne Zuordnung zu Budget",
                    LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBudgetDetailDeleted);
            }

            return count;
        }

        private int CheckBudgetZuordnung()
        {
            var count = 0;
            var repBudgetZuordnung = Args.Data.GetRepository<BudgetZuordnung>();
            // An assignment that still has a category is kept even without a budget; it is removed
            // only when both keys are null.
            var bzLeichen = repBudgetZuordnung.Where((b) => b.BudgetID == null && b.KategorieID == null).ToList();
            foreach (var leiche in bzLeichen)
            {
                repBudgetZuordnung.Delete(leiche);
                count++;

                Args.Utils.LogDb(leiche.BudgetZuordnungID,
                    "Budgetzuordnung gelöscht, da ohne Zuordnung zu Budget",
                    LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBudgetZuordnungDeleted);
            }

            return count;
        }

        private int CheckBudget()
        {
            var count = 0;
            var repBudget = Args.Data.GetRepository<Budget>();
            // A budget that has at least one detail or at least one assignment is kept.
            var bLeichen =
                repBudget.Where(
                    (b) => !b.BudgetDetailSet.Any() && !b.BudgetZuordnungSet.Any()).ToList();
            foreach (var leiche in bLeichen)
            {
                repBudget.Delete(leiche);
                count++;

                Args.Utils.LogDb(leiche.BudgetID,
                    "Budget gelöscht, da keine Zuordnung oder Detail vorhanden",
                    LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBudgetDeleted);
            }

            return count;
        }
    }
}
