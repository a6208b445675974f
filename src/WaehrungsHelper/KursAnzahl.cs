namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
    /// <summary>The number of stored rates of a currency.</summary>
    internal class KursAnzahl
    {
        public int WaehrungId { get; set; }

        public int Anzahl { get; set; }
    }
}
