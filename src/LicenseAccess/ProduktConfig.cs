namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The product's names and the licensed features.</summary>
    public class ProduktConfig
    {
        public string ProduktName { get; } = "DalraNex";

        public string ProduktNameKurz { get; } = "DalraNex";

        public string ProduktNameInfoCenter { get; } = "DalraNex";

        public string ApplikationsName { get; } = "DalraNex";

        public string Derivat { get; } = string.Empty;

        public string Edition { get; } = string.Empty;

        public string EditionAltesIC { get; } = string.Empty;

        public string Partner { get; } = string.Empty;

        /// <summary>The client name the product uses towards the banking engine.</summary>
        public string LTClient { get; } = "DalraNex";

        /// <summary>The subfolder of Documents that holds the data files.</summary>
        public string DatabaseDirectory { get; } = "DalraNex";

        public int ProductYear { get; } = 2022;

        public Features Features { get; } = new Features();
    }
}
