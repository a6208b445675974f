namespace Rendazo.DalraNex.Services.Enums
{
    /// <summary>Whether direct debits are checked before they are booked.</summary>
    public enum LastschriftenPruefen
    {
        Nein = 0
    }
}
