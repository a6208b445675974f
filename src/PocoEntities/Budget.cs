using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A budget.</summary>
    public class Budget : PocoBase
    {
        public int BudgetID { get; set; }
    }
}
