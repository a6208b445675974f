/*
 * Base for the maintenance steps: it holds the arguments passed at construction and uses the
 * concrete class name as the default display name.
 */
namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public abstract class DbPflegeItem : IDbPflegeItem
    {
        protected DbPflegeItem()
        {
        }
        protected DbPflegeItem(DbPflegeArgs args) :this()
        {
            this.Args = args;
        }

        public DbPflegeArgs Args { get; }

        public virtual string Name { get { return this.GetType().Name; } }
        public abstract bool Execute();
        public abstract int Steps { get; }
    }
}
