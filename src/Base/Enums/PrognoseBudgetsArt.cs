namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>How budgets enter a forecast.</summary>
    public enum PrognoseBudgetsArt
    {
    }
}
