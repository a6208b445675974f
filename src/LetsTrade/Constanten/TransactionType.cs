namespace Rendazo.DalraNex.LetsTrade.Constanten
{
    /// <summary>The kinds of banking transactions.</summary>
    public enum TransactionType
    {
        Devisen
    }
}
