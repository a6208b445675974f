namespace Rendazo.DalraNex.Services.FileAccess.Interfaces
{
    /// <summary>Holds the file access of the open data file; null while none is open.</summary>
    public static class FileAccessContainer
    {
        public static IFileAccess FileAccess { get; set; }
    }
}
