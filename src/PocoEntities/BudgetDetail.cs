using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An amount of a budget.</summary>
    public class BudgetDetail : PocoBase
    {
        public int BudgetDetailID { get; set; }

        public int? BudgetID { get; set; }
    }
}
