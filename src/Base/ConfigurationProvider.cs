/*
 * Holds three settings flags in one shared instance that DalraNexStart fills from the program
 * settings after opening a data file, so lower layers can read them.
 */
namespace Rendazo.DalraNex.Services.Base
{
    /// <summary>Mirrors settings for lower layers that cannot read the program settings.</summary>
    public class ConfigurationProvider
    {
        private static ConfigurationProvider _instance;

        public static ConfigurationProvider Instance
        {
            // Created on first access; every later access returns that same object.
            get { return _instance ?? (_instance = new ConfigurationProvider()); }
        }

        public bool ProgrammEinstellungenOnlineCenterSaveEmpfaenger { get; set; }

        public bool ProgrammEinstellungenLoggingLog { get; set; }

        public bool KlassischeDatumsansicht { get; set; }
    }
}
