namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The categories of the computed depot bookings (their category ids).</summary>
    public enum KategorieEnumDepot
    {
        SachwertBuchung = -501,
        Gewinn = -502,
        Verlust = -503
    }
}
