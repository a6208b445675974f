namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a category tree; fixed trees take their category names from the templates.</summary>
    public enum CategoryTreeType
    {
        Standard = 0,
        Steuer = 1,
        Umsatzsteuer = 2,
        Ueberschuss = 3
    }
}
