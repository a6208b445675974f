namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a booking row.</summary>
    public enum Buchungsart
    {
        SplitAusgleich
    }
}
