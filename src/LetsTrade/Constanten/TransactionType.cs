namespace Rendazo.DalraNex.LetsTrade.Constanten
{
    /// <summary>The kinds of banking transactions; parsed and stored by name.</summary>
    public enum TransactionType
    {
        Devisen,
        Debet,
        Credit,
        UEB,
        DAU,
        TER
    }
}
