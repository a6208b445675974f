// Stand-in for DevExpress XtraReports/XtraPrinting (the report engine), which cannot be had: the report type with
// its export calls and the export options. The renderer is not rebuilt, so an export writes no file and reports
// that it is not supported here.
using System;

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode
    {
        Value
    }

    public class XlsxExportOptions
    {
        public XlsxExportOptions(TextExportMode textExportMode, bool showGridLines, bool exportHyperlinks)
        {
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraPrinting;

    public class XtraReport
    {
        public void ExportToXls(string path)
        {
            throw NotHere(path);
        }

        public void ExportToXlsx(string path, XlsxExportOptions options)
        {
            throw NotHere(path);
        }

        public void ExportToPdf(string path)
        {
            throw NotHere(path);
        }

        public void ExportToRtf(string path)
        {
            throw NotHere(path);
        }

        public void ExportToHtml(string path)
        {
            throw NotHere(path);
        }

        private static Exception NotHere(string path)
        {
            return new NotSupportedException("Der Berichtsexport braucht die DevExpress-Berichtsengine: " + path);
        }
    }
}
