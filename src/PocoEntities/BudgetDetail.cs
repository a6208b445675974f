using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An amount of a budget from a date on (Typ is a BudgetDetailTyp).</summary>
    public class BudgetDetail : PocoBase
    {
        public int BudgetDetailID { get; set; }

        public int? BudgetID { get; set; }

        public System.DateTime? StartDatum { get; set; }

        public int Typ { get; set; }

        public decimal? Betrag { get; set; }
    }
}
