using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A budget: amounts per interval (details) for some categories (assignments).</summary>
    public class Budget : PocoBase
    {
        public int BudgetID { get; set; }

        public string Bezeichnung { get; set; }

        public int Intervall { get; set; }

        public int Typ { get; set; }

        public bool? UeberschreitenIsGruen { get; set; }

        /// <summary>Counts amounts of both signs rather than only those in the budget's direction.</summary>
        public bool? EinAusVerrechnen { get; set; }

        public bool? PrognoseBeruecksichtigen { get; set; }

        public BudgetIntervall IntervallEnum => (BudgetIntervall)Intervall;

        public BudgetTyp TypEnum => (BudgetTyp)Typ;

        /// <summary>The booked amount of the evaluated period (set by the evaluation).</summary>
        [NotMapped]
        public decimal Gebucht { get; set; }

        /// <summary>The budgeted amount of the evaluated period (set by the evaluation).</summary>
        [NotMapped]
        public decimal Budgetiert { get; set; }

        /// <summary>The range of the amount per interval as text (set by the evaluation).</summary>
        [NotMapped]
        public string BudgetiertIntervall { get; set; }

        public decimal Differenz => Gebucht - Budgetiert;

        public IList<BudgetDetail> BudgetDetailSet => GetSet<BudgetDetail>(d => d.BudgetID == BudgetID);

        public IList<BudgetZuordnung> BudgetZuordnungSet => GetSet<BudgetZuordnung>(z => z.BudgetID == BudgetID);

        /// <summary>The day the budget ends (its end detail), or null.</summary>
        public DateTime? GetEndDate()
        {
            return BudgetDetailSet.FirstOrDefault(d => d.Typ == (int)BudgetDetailTyp.Ende)?.StartDatum;
        }
    }
}
