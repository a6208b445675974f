namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The interval of a budget (Budget.Intervall); each value has the spellings the code uses.</summary>
    public enum BudgetIntervall
    {
        Woche = 0,
        Woechentlich = Woche,
        Wöchentlich = Woche,
        Monat = 1,
        Monatlich = Monat,
        ZweiMonat = 2,
        ZweiMonatlich = ZweiMonat,
        Quartal = 3,
        Vierteljährlich = Quartal,
        Halbjahr = 4,
        Halbjährlich = Halbjahr,
        Jahr = 5,
        Jährlich = Jahr,
        ZweiJahr = 6,
        ZweiJährlich = ZweiJahr
    }
}
