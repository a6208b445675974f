namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a category tree.</summary>
    public enum CategoryTreeType
    {
    }
}
