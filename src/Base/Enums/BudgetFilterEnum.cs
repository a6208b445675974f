/*
 * None and Undefined are both 0; each filter holds its own bit, so filters combine with | and are
 * tested with HasFlag.
 */
using System;

namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>Filters of the budget evaluation.</summary>
    [Flags]
    public enum BudgetFilterEnum
    {
        None = 0,
        Undefined = 0,
        Einmalbeträge = 1,
        Verfehlt = 1 << 1,
        NichtInZeitraum = 1 << 2,
        Ausgang = 1 << 3,
        Eingang = 1 << 4,
        Budgetfixe = 1 << 5,
        VonAngelegteBudgets = 1 << 6
    }
}
