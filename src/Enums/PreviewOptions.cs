namespace Rendazo.DalraNex.Services.Enums
{
    /// <summary>How PDF documents are previewed.</summary>
    public enum PreviewOptions
    {
        InternalPreview = 0
    }
}
