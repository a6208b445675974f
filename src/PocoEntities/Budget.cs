using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A budget.</summary>
    public class Budget : PocoBase
    {
        public int BudgetID { get; set; }

        public ICollection<BudgetDetail> BudgetDetailSet => GetSet<BudgetDetail>(d => d.BudgetID == BudgetID);

        public ICollection<BudgetZuordnung> BudgetZuordnungSet => GetSet<BudgetZuordnung>(z => z.BudgetID == BudgetID);
    }
}
