/*
 * Runs the system rule check as one maintenance step: an IRuleManager is resolved from
 * DataProviderContainer, and CheckSystemRules returns through its out parameter a count that
 * Execute logs.
 */
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeRegeln : DbPflegeItem
    {
        public DbPflegeRegeln(DbPflegeArgs args) : base(args)
        {
        }

        public override string Name
        {
            get { return "Regeln werden geprüft"; }
        }
        
        public override bool Execute()
        {
            var count = PruefeSystemregeln();
            Args.Utils.StepProgress();

            Args.Utils.DoLog("{0} Regeln wurden geprüft", count);

            return true;
        }

        public override int Steps
        {
            get { return 1; }
        }

        private int PruefeSystemregeln()
        {
            var rules = DataProviderContainer.Resolve<IRuleManager>();
            if (rules != null)
            {
                int count;
                rules.CheckSystemRules(Args, out count);
                return count;
            }

            // Without a resolved rule manager the step still returns true and logs 0.
            return 0;
        }
    }
}
