namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a booking row (Buchung.Art); 0 is an ordinary row.</summary>
    public enum Buchungsart
    {
        SplitAusgleich = 1
    }
}
