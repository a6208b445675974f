namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>The program's access to its open data file.</summary>
    public interface IFileAccess
    {
        /// <summary>The full path of the open data file.</summary>
        string Filename { get; }
    }
}
