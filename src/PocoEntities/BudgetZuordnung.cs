using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A category of a budget.</summary>
    public class BudgetZuordnung : PocoBase
    {
        public int BudgetZuordnungID { get; set; }

        public int? BudgetID { get; set; }

        public int? KategorieID { get; set; }
    }
}
