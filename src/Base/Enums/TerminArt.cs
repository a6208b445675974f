namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a scheduled payment.</summary>
    public enum TerminArt
    {
    }
}
