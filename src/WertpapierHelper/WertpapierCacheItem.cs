namespace Rendazo.DalraNex.Services.WertpapierHelper
{
    /// <summary>The running state of one security in a depot during the day-by-day run, in the home currency.</summary>
    public class WertpapierCacheItem
    {
        public decimal Bestand { get; set; }

        public decimal OrderKaufKurs { get; set; }

        public decimal Kaufwert { get; set; }

        public decimal OldKaufWert { get; set; }

        public decimal Kurswert { get; set; }

        public decimal OldKursWert { get; set; }
    }
}
