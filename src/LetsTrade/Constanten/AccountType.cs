namespace Rendazo.DalraNex.LetsTrade.Constanten
{
    /// <summary>The kinds of accounts.</summary>
    public enum AccountType
    {
        Giro,
        AktienDepot,
        Sachwert
    }
}
