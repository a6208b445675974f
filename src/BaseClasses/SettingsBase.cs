using System.Collections.Generic;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.DalraNex.Services.BaseClasses {
    /// <summary>
    /// The column list is get-only and created empty; callers fill it, they cannot replace it.
    /// </summary>
    public class SettingsBase : NotifyPropertyChanged {
        /// <summary>Modulname für den KeyValue-Eintrag.</summary>
        public string Module { get; set; }

        /// <summary>Liste mit den Einstellungen für die einzelnen Spalten.</summary>
        public List<GridSettingItemV2> Columns { get; }

        /// <summary>Konstruktor mit allen Parametern.</summary>
        public SettingsBase(string module) {
            Module = module;
            Columns = new List<GridSettingItemV2>();
        }
    }
}
