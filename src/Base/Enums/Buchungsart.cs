namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a booking row; an ordinary booking has none (0).</summary>
    public enum Buchungsart
    {
        SplitAusgleich = 1
    }
}
