/*
 * Exports an XtraReport to Excel, PDF, RTF or HTML, and every export method takes the same path.
 * It rejects a null report with ValueNullException, asks for a target through FileDialog.Save, and
 * returns false on an empty answer. It refuses an existing file that cannot be opened exclusively,
 * exports, and turns failures into HinweisProvider messages with false. On success it offers to
 * open the file through OpenDocument. Only the Excel export builds its filter from ExportFilter
 * entries; the others pass fixed filter strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Rendazo.DalraNex.Services.Hinweise;
using Rendazo.Utils.Classes;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace Rendazo.DalraNex.Services.Export
{
    public class ExportHelper
    {
        /// <summary>
        /// Two entries, xlsx then xls, which BuildExportFilter joins into the Excel save dialog's
        /// filter string.
        /// </summary>
        readonly IList<ExportFilter> _exportFilters;

        const string DefaultExcelExtension = "xlsx";

        const string OldExcelExtension = "xls";

        const string DefaultPdfExtension = "pdf";

        const string DefaultHtmlExtemsion = "html";

        const string DefaultRtfExtension = "rtf";

        public ExportHelper()
        {
            _exportFilters = new List<ExportFilter>
            {
                new ExportFilter
                {
                    Bezeichnung = "Excel Arbeitsmappe",
                    Extension = DefaultExcelExtension
                },
                new ExportFilter
                {
                    Bezeichnung = "Excel 97-2013 Arbeitsmappe",
                    Extension = OldExcelExtension
                }
            };
        }

        public bool ExportToExcel(XtraReport report)
        {
            if (report == null)
            {
                // Thrown before any dialog opens, so a null report never reaches the user.
                throw new ValueNullException(nameof(report));
            }

            var extension = ".xlsx";
            string filter = ExportFilter.BuildExportFilter(_exportFilters);

            string filename = FileDialog.Save(extension, filter);

            // An empty or null name ends the export with false and no message.
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            // IsFileInUse is asked only about existing files, because opening a missing one throws
            // FileNotFoundException, an IOException that would be counted as in use.
            if (File.Exists(filename) && IsFileInUse(filename))
            {
                HinweisProvider.Show(HinweisKonstanten.HDateiBereitsGeoeffnet);
                return false;
            }

            try
            {
                // The format follows the chosen file's extension, compared without case.
                // Report.XLS gives the legacy xls export; any other extension, or none, gives xlsx
                // with TextExportMode.Value.
                if (string.Compare(Path.GetExtension(filename).TrimStart('.'), OldExcelExtension, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    report.ExportToXls(filename);
                }
                else
                {
                    report.ExportToXlsx(filename, new XlsxExportOptions(TextExportMode.Value, true, true));
                }
            }
            catch (IOException)
            {
                // An IOException with the target present shows the message naming the file,
                // otherwise the general save error. Any other exception also shows the general
                // save error.
                if (File.Exists(filename))
                {
                    HinweisProvider.Show(HinweisKonstanten.HFehlerExcelSpeichern, filename);
                }
                else
                {
                    HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                }

                return false;
            }
            catch (Exception)
            {
                HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                return false;
            }

            // Reached only after a successful export; the return value does not depend on the
            // user's answer.
            OpenDocument(filename);

            return true;
        }

        public bool ExportToPdf(XtraReport report)
        {
            return ExportToPdf(report, string.Empty);
        }

        public bool ExportToPdf(XtraReport report, string filename)
        {
            if (report == null)
            {
                throw new ValueNullException(nameof(report));
            }

            var extension = ".pdf";
            string file;
            // The one-argument overload passes string.Empty, which selects the dialog call without
            // a file name.
            if (string.IsNullOrEmpty(filename))
            {
                file = FileDialog.Save(extension, "PDF Dateien(*.pdf)|*.pdf");
            }
            else
            {
                file = FileDialog.Save(extension, "PDF Dateien(*.pdf)|*.pdf", filename);
            }

            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            if (File.Exists(file) && IsFileInUse(file))
            {
                HinweisProvider.Show(HinweisKonstanten.HDateiBereitsGeoeffnet);
                return false;
            }

            try
            {
                report.ExportToPdf(file);
            }
            catch (IOException)
            {
                // The same message key as the Excel export is used for IO failures in the PDF, RTF
                // and HTML exports.
                if (File.Exists(file))
                {
                    HinweisProvider.Show(HinweisKonstanten.HFehlerExcelSpeichern, file);
                }
                else
                {
                    HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                }

                return false;
            }
            catch (Exception)
            {
                HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                return false;
            }

            OpenDocument(file);
            
            return true;
        }

        public bool ExportToRtf(XtraReport report)
        {
            return ExportToRtf(report, string.Empty);
        }

        public bool ExportToRtf(XtraReport report, string filename)
        {
            if (report == null)
            {
                throw new ValueNullException(nameof(report));
            }

            var extension = ".rtf";
            string file;
            // Same choice as in ExportToPdf: an empty filename uses the two-argument dialog call.
            if (string.IsNullOrEmpty(filename))
            {
                file = FileDialog.Save(extension, "RTF Dateien(*.rtf)|*.rtf");
            }
            else
            {
                file = FileDialog.Save(extension, "RTF Dateien(*.rtf)|*.rtf", filename);
            }

            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            if (File.Exists(file) && IsFileInUse(file))
            {
                HinweisProvider.Show(HinweisKonstanten.HDateiBereitsGeoeffnet);
                return false;
            }

            try
            {
                report.ExportToRtf(file);
            }
            catch (IOException)
            {
                if (File.Exists(file))
                {
                    HinweisProvider.Show(HinweisKonstanten.HFehlerExcelSpeichern, file);
                }
                else
                {
                    HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                }

                return false;
            }
            catch (Exception)
            {
                HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                return false;
            }

            OpenDocument(file);

            return true;
        }

        public bool ExportToHtml(XtraReport report)
        {
            if (report == null)
            {
                throw new ValueNullException(nameof(report));
            }

            // Unlike PDF and RTF, HTML has no overload that takes a file name.
            var filter = "HTML Dateien(*.html)|*.html";
            var extension = ".html";
            string file = FileDialog.Save(extension, filter);

            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            if (File.Exists(file) && IsFileInUse(file))
            {
                HinweisProvider.Show(HinweisKonstanten.HDateiBereitsGeoeffnet);
                return false;
            }

            try
            {
                report.ExportToHtml(file);
            }
            catch (System.IO.IOException)
            {
                if (System.IO.File.Exists(file))
                {
                    HinweisProvider.Show(HinweisKonstanten.HFehlerExcelSpeichern, file);
                }
                else
                {
                    HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                }

                return false;
            }
            catch (Exception)
            {
                HinweisProvider.Show(HinweisKonstanten.HSpeichernFehler);
                return false;
            }

            OpenDocument(file);

            return true;
        }

        /// <summary>
        /// Asks the user first. Only a Yes answer starts the file with Process.Start on a
        /// thread-pool task, and the method returns without waiting for that task.
        /// </summary>
        public static void OpenDocument(string file)
        {
            var antwort = HinweisProvider.Show(HinweisKonstanten.HErstelltesDokumentOeffnen);
            if (antwort == HinweisResult.Yes)
            {
                try
                {
                    Task.Run(() => { Process.Start(file); });
                }
                catch (Exception)
                {
                    HinweisProvider.Show(HinweisKonstanten.HFehlerDateiOeffnen, file);
                }
            }
        }

        /// <summary>
        /// Tries to open the file for read and write with FileShare.None, and an IOException counts
        /// as in use. The stream is closed in finally. Other exceptions, such as
        /// UnauthorizedAccessException, are not caught here and reach the export method's caller.
        /// </summary>
        bool IsFileInUse(string path)
        {
            FileStream stream = null;
            try
            {
                var fileInfo = new FileInfo(path);
                stream = fileInfo.Open(FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return false;
        }
    }

    class ExportFilter
    {
        public string Bezeichnung { get; set; }

        public string Extension { get; set; }

        /// <summary>
        /// Joins entries as "name (*.ext)|*.ext", separated by "|", and trims the trailing
        /// separator. The two Excel entries give Excel Arbeitsmappe (*.xlsx)|*.xlsx|Excel 97-2013
        /// Arbeitsmappe (*.xls)|*.xls, and no entries give an empty string.
        /// </summary>
        public static string BuildExportFilter(IEnumerable<ExportFilter> filters)
        {
            string filter = string.Empty;
            foreach (ExportFilter item in filters)
            {
                filter += $@"{item.Bezeichnung} (*.{item.Extension})|*.{item.Extension}{"|"}";
            }

            if (!string.IsNullOrEmpty(filter))
            {
                filter = filter.TrimEnd("|".ToCharArray());
            }

            return filter;
        }
    }
}
