namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The five category trees; each value is the BaumID of its tree.</summary>
    public enum CategoryTrees
    {
        None,
        FAMILIENFINANZEN = 1,
        GESCHAEFTLICH,
        STEUER,
        PROJEKTE,
        VORGAENGE
    }
}
