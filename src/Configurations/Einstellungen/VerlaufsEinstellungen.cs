/*
 * Exposes the history settings of the "Verlauf" module as one shared object whose properties read
 * from and write straight to Config. Each getter falls back to a default when nothing is stored,
 * and each setter writes to database scope and then raises a change notification for bound views.
 */
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.DalraNex.Services.Configurations.Einstellungen
{
  public class VerlaufsEinstellungen : NotifyPropertyChanged
 {
  private static VerlaufsEinstellungen _instance;
  private const string Module = "Verlauf";
  public static VerlaufsEinstellungen Instance
  {
   get
   {
    if (_instance == null)
    {
     _instance = new VerlaufsEinstellungen();
    }
    return _instance;
   }
  }
  private VerlaufsEinstellungen()
  {
  }
  /// <summary>
  /// How old messages are deleted: keeping the newest Tage messages, or those of the Intervall.
  /// </summary>
  public enum LoeschModus
  {
   NachAnzahl = 0,
   NachZeit = 1
  }

  public LoeschModus VerlaufLoeschen
  {
   get
   {
    // Stored as an int; with nothing stored the mode is NachAnzahl, and a stored value other than
    // 0 or 1 casts to an undefined enum value.
    return (LoeschModus)Config.GetIntProperty(Module, "VerlaufLoeschen", (int)LoeschModus.NachAnzahl);
   }
   set
   {
    Config.SetProperty(Config.Scope.Database, Module, "VerlaufLoeschen", (int)value);
    OnPropertyChanged();
   }
  }
        
  public bool NurHeuteAnzeigen
  {
   get
   {
    // Read from the key "VerlaufVerhalten", defaulting to true.
    return Config.GetBoolProperty(Module,
        "VerlaufVerhalten",
        true);
   }
   set
   {
    Config.SetProperty(Config.Scope.Database, Module, "VerlaufVerhalten",value);
    OnPropertyChanged();
   }
  }
        
  public int Tage
  {
   get
   {
    // Defaults to 100 when nothing is stored.
    return Config.GetIntProperty(Module, "Tage", 100);
   }
   set
   {
    Config.SetProperty(Config.Scope.Database, Module, "Tage", value);
    OnPropertyChanged();
   }
  }

  public string Intervall
  {
   get
   {
    return Config.GetStringProperty(Module,
        "Intervall",
        "2 Monate");
   }
   set
   {
    Config.SetProperty(Config.Scope.Database, Module, "Intervall", value);
    OnPropertyChanged();
   }
  }

        public void Save()
        {
        }
    }
}
