// Stand-in for the maker's general library Rendazo.Utils (printer part), which cannot be had: no printer is
// installed here.
namespace Rendazo.Utils.Classes
{
    public static class Printer
    {
        /// <summary>The system's default printer, "" when there is none.</summary>
        public static string DefaultPrinterName => string.Empty;
    }
}
