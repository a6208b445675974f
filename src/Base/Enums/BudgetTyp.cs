namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The direction of a budget (Budget.Typ); each value has the spellings the code uses.</summary>
    public enum BudgetTyp
    {
        Ausgang = 0,
        Ausgabe = Ausgang,
        Eingang = 1,
        Einnahme = Eingang
    }
}
