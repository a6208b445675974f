/*
 * Holds constant strings for file dialogs. OpenFileFilter gives the filter strings, and
 * OpenFileScope gives names for the import and export areas.
 */
namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Konstanten für Import und Export von Dateien. Filterstrings für Dateidialoge.
    /// </summary>
    public static class OpenFileFilter
    {
        /// <summary>
        /// Each filter string alternates a description and a pattern, separated by '|'. Within one
        /// pattern, ';' separates alternatives, which is the form the standard file dialog Filter
        /// property takes. For example, the DTA filter has two entries, and the first matches both
        /// dtaus* and *.dta.
        /// </summary>
        public const string DtaFilter = "DTA-Datei|dtaus*; *.dta|Alle Dateien (*.*)|*.*";
        public const string XmlFilter = "XML-Dateien|*.xml|CDD-Dateien|*.CDD|PAIN-Dateien|*.pain|Alle Dateien (*.*)|*.*";
        public const string CsvFilter = "CSV-Dateien|*.csv|Alle Dateien (*.*)|*.*";
        public const string QifFilter = "QIF-Dateien (.qif)|*.qif|Alle Dateien (*.*)|*.*";
        /// <summary>
        /// Offers a single entry with no catch-all option.
        /// </summary>
        public const string DtFilter = "TRS-Dateien (.trs)|*.trs";
        public const string KeyFilter = "KEY-Datein (.key)|*.key|RDH-Datein (.rdh)|*.rdh|FST-Datein (.fst)|*.fst|Alle Dateien (*.*)|*.*"; 
        public const string TxtFilter = "TXT-Datein (.txt)|*.txt|Alle Dateien (*.*)|*.*"; 
    }

    /// <summary>
    /// Konstanten für Import bzw. Exportbereiche
    /// </summary>
    public static class OpenFileScope
    {
        /// <summary>
        /// Each scope value is a plain name. DtOpen's value differs from its constant name.
        /// </summary>
        public const string DtaImport = "DtaImport";
        public const string SepaImport = "SepaImport";
        public const string SepaCsvImport = "SepaCsvImport";
        public const string CsvImport = "CsvImport";
        public const string TreeImport = "TreeImport";
        public const string QifImport = "QifImport";
        public const string CreateDoc = "CreateDoc"; 
        public const string DtOpen = "OpenDt";
        public const string KeyFile = "KeyFile";
    }
}
