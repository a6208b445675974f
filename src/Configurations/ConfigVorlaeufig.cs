using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Configurations
{
    /// <summary>
    /// TEMPORARY, until issue 3 brings Configurations/Config.cs into the build (then this file is deleted): the
    /// members of Config that the depot cache calls, holding the settings in memory.
    /// </summary>
    public class Config
    {
        private static readonly Dictionary<string, object> Werte = new Dictionary<string, object>();

        public static bool GetBoolProperty(string module, string key, bool defaultValue)
        {
            lock (Werte)
            {
                return Werte.TryGetValue(module + "|" + key, out var wert) ? (bool)wert : defaultValue;
            }
        }

        public static void SetProperty(Scope scope, string module, string key, object value)
        {
            lock (Werte)
            {
                Werte[module + "|" + key] = value;
            }
        }

        public enum Scope
        {
            Machine,
            Database,
            LocalDir
        }
    }
}
