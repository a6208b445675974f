namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The bank site that books an order.</summary>
    public enum Buchungsstandort
    {
        Hauptsitz,
        Berlin
    }
}
