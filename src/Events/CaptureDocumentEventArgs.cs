/*
 * File-drop event data that also carries a DokumentOrdner. Both factories hide the base ones with
 * new, so calls through this type yield CaptureDocumentEventArgs, and FromFilename leaves
 * DokumentOrdner null.
 */
using System.IO;
using System.Windows;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Events
{
    public class CaptureDocumentEventArgs : FileDropEventArgs
    {
        public DokumentOrdner DokumentOrdner { get; set; }

        public new static CaptureDocumentEventArgs FromDragEventArgs(DragEventArgs e)
        {
            return CreateFromDragEventArg<CaptureDocumentEventArgs>(e);
        }

        public static new CaptureDocumentEventArgs FromFilename(string filename)
        {
            return new CaptureDocumentEventArgs()
            {
                FilePath = filename,
                Filename = Path.GetFileName(filename),
                IsTempFile = false
            };
        }
    }
}
