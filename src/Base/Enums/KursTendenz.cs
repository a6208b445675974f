namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The direction of a rate against the rate before it.</summary>
    public enum KursTendenz
    {
        Gleich,
        Hoch,
        Runter
    }
}
