namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a budget detail (BudgetDetail.Typ).</summary>
    public enum BudgetDetailTyp
    {
        /// <summary>An amount per interval from StartDatum on.</summary>
        Intervall = 0,

        /// <summary>A one-off amount on StartDatum.</summary>
        Einmalbetrag = 1,

        /// <summary>The budget ends at StartDatum.</summary>
        Ende = 2
    }
}
