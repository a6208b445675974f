/*
 * Describes one dropped file: its name, its path, and whether that path is a temporary file
 * written here. CreateFromDragEventArg takes the first path of a plain file-drop list. Failing
 * that, it copies a FileGroupDescriptor/FileContents pair into a new temp file. Any other data
 * gives null. The generic parameter lets derived classes reuse it through their own factories.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows;

namespace Rendazo.DalraNex.Services.Events
{
    public class FileDropEventArgs : EventArgs
    {
        public string Filename { get; set; }

        public string FilePath { get; set; }

        public bool IsTempFile { get; set; }

        public static FileDropEventArgs FromDragEventArgs(DragEventArgs e)
        {
            return CreateFromDragEventArg<FileDropEventArgs>(e);
        }

        /// <summary>
        /// Returns a CaptureDocumentEventArgs instance typed as the base class, with IsTempFile
        /// false.
        /// </summary>
        public static FileDropEventArgs FromFilename(string filename)
        {
            return new CaptureDocumentEventArgs()
            {
                FilePath = filename,
                Filename = Path.GetFileName(filename),
                IsTempFile = false
            };
        }

        protected static T CreateFromDragEventArg<T>(DragEventArgs e) where T : FileDropEventArgs, new()
        {
            if (e.Data == null)
            {
                return null;
            }

            if (e.Data is DataObject dataObject && dataObject.ContainsFileDropList())
            {
                StringCollection files = dataObject.GetFileDropList();
                // Only the first path is used and further dropped files are ignored; an empty list
                // falls through to the descriptor check.
                if (files.Count > 0)
                {
                    return new T
                    {
                        Filename = Path.GetFileName(files[0]),
                        FilePath = files[0],
                        IsTempFile = false
                    };
                }
            }
            
            if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                string fileName = "";
                using (Stream fileGroupDescriptor = (Stream)e.Data.GetData("FileGroupDescriptor"))
                {
                    fileGroupDescriptor.Position = 0;

                    // At most 512 bytes are read. The name runs from byte dataOffset to the first
                    // zero byte or the end of what was read, one char per byte.
                    byte[] fileGroupDescriptorBytes = new byte[512];
                    int size = fileGroupDescriptor.Read(
                        fileGroupDescriptorBytes, 0, 512);

                    StringBuilder fileNameBuilder = new StringBuilder();
                    const int dataOffset = 76;
                    for (int i = dataOffset; i < size && fileGroupDescriptorBytes[i] != 0; i++)
                    {
                        fileNameBuilder.Append(Convert.ToChar(fileGroupDescriptorBytes[i]));
                    }

                    fileGroupDescriptor.Close();
                    fileName = fileNameBuilder.ToString();
                }

                // GetTempFileName creates an empty file, which is deleted before the dropped
                // file's extension is appended: tmp1A2.tmp becomes tmp1A2.tmp.pdf for Report.pdf.
                // A failing delete is ignored.
                string fullFileName = Path.GetTempFileName();

                try
                {
                    File.Delete(fullFileName);
                }
                catch
                {
                }

                fullFileName += Path.GetExtension(fileName);

                using (MemoryStream mem = (MemoryStream)e.Data.GetData("FileContents", true))
                {
                    const int bufferSize = 1024 * 10;
                    byte[] fileBytes = new byte[bufferSize];

                    mem.Position = 0;
                    int length = bufferSize;
                    System.IO.FileStream outFileStream = new System.IO.FileStream(fullFileName, System.IO.FileMode.OpenOrCreate);

                    // Copies in 10 KB chunks until a read returns less than a full buffer: 25,000
                    // bytes arrive as 10,240, 10,240 and 4,520.
                    while (length == bufferSize)
                    {
                        length = mem.Read(fileBytes, 0, bufferSize);
                        outFileStream.Write(fileBytes, 0, length);
                    }

                    outFileStream.Close();
                }

                return new T
                {
                    Filename = fileName,
                    FilePath = fullFileName,
                    IsTempFile = true
                };
            }

            return null;
        }
    }
}
