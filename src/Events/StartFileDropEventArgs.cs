/*
 * Decides from drag data whether a drop is allowed, permitting only a single file. A file-drop
 * list must hold exactly one path; otherwise a FileGroupDescriptor stream must report a count of
 * one. Missing data or any other format yields DropAllowed false, and a result object is always
 * returned.
 */
using System.Collections.Specialized;
using System.IO;
using System.Windows;

namespace Rendazo.DalraNex.Services.Events
{
    public class StartFileDropEventArgs
    {
        public bool DropAllowed { get; set; }

        /// <summary>
        /// Erzeugt anhand der Argumente aus einem Drag-Event einen neuen EventArgs-Wert.
        /// </summary>
        /// <param name="e"> Argumente aus einem Drag-Event.</param>
        /// <returns> Ermittelten EventArgs-Wert.</returns>
        public static StartFileDropEventArgs CreateFromDragEventArg(DragEventArgs e)
        {
            if (e.Data == null)
            {
                return new StartFileDropEventArgs() { DropAllowed = false };
            }

            if (e.Data is DataObject dataObject && dataObject.ContainsFileDropList())
            {
                StringCollection files = dataObject.GetFileDropList();
                // Two dropped files give false here, without checking for a descriptor.
                return new StartFileDropEventArgs() { DropAllowed = files.Count == 1 };
            }

            if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                var fileGroupDescriptor = (Stream)e.Data.GetData("FileGroupDescriptor");
                if (fileGroupDescriptor != null)
                {
                    using (var reader = new BinaryReader(fileGroupDescriptor))
                        {
                        // The first four bytes of the descriptor stream are read as the item
                        // count, and the using block disposes that stream.
                        var nCount = reader.ReadUInt32();

                        return new StartFileDropEventArgs() { DropAllowed = nCount == 1 };
                    }
                }
            }

            return new StartFileDropEventArgs() { DropAllowed = false };
        }
    }
}
