namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of an evaluation row.</summary>
    public enum AuswertungBuchungsArt
    {
        Unbekannt = 0
    }
}
