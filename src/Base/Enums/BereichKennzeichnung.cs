namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The section whose entries a mark or reminder belongs to.</summary>
    public enum BereichKennzeichnung
    {
    }
}
