/*
 * Links one budget to one category by id. The Kategorie setter keeps KategorieID in step with the
 * object it holds, and the getter passes both to GetEntity.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A category of a budget.</summary>
    public class BudgetZuordnung : PocoBase
    {
        private Kategorie _kategorie;

        public int BudgetZuordnungID { get; set; }

        public int? BudgetID { get; set; }

        public int? KategorieID { get; set; }

        public bool? MitUnterkategorien { get; set; }

        public Kategorie Kategorie
        {
            get => GetEntity(KategorieID, _kategorie);
            set
            {
                _kategorie = value;
                // Null clears KategorieID, which leaves the budget row without a category.
                KategorieID = value?.KategorieID;
            }
        }
    }
}
