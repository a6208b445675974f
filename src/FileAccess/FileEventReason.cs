namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>Why a file event is raised, in the order of opening and closing a data file.</summary>
    public enum FileEventReason
    {
        /// <summary>The database is (re)configured, before a data file is opened.</summary>
        DatenbankKonfigurieren,

        /// <summary>The opened data file is readable.</summary>
        DatenbankLesen,

        AfterOpen,

        /// <summary>The data file is saved or about to be closed: settings are written to it.</summary>
        DatenbankSchreiben,

        BeforeClose
    }
}
