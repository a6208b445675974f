// Stand-in for the maker's UI library Rendazo.UI.Controls (Helpers part), which cannot be had: file-name helpers.
using System.IO;
using System.Linq;

namespace Rendazo.UI.Controls.Helpers
{
    public static class PathInfo
    {
        /// <summary>Drops every character that is not allowed in a file name.</summary>
        public static string RemoveIllegalCharacter(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            // The characters Windows forbids in file names, and those of the running system.
            var illegal = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            return new string(fileName.Where(c => c >= ' ' && !illegal.Contains(c)).ToArray());
        }
    }
}
