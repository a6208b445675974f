namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The category trees; the value is the BaumID. Kategorie1..5 name the same trees by slot.</summary>
    public enum CategoryTrees
    {
        None = 0,
        FAMILIENFINANZEN = 1,
        GESCHAEFTLICH = 2,
        STEUER = 3,
        PROJEKTE = 4,
        VORGAENGE = 5,
        Kategorie1 = FAMILIENFINANZEN,
        Kategorie2 = GESCHAEFTLICH,
        Kategorie3 = STEUER,
        Kategorie4 = PROJEKTE,
        Kategorie5 = VORGAENGE
    }
}
