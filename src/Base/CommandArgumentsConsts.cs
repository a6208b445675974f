/*
 * Names of the switches read through CommandArguments, whose lookups ignore case, so /debugze and
 * -DEBUGZE both match DebugZE.
 */
namespace Rendazo.DalraNex.Services.Base
{
    /// <summary>
    /// Names of the command-line switches. A switch is given as /Name or -Name, a value after '=' or ':'.
    /// </summary>
    public static class CommandArgumentsConsts
    {
        /// <summary>
        /// Each value equals its member name; through GetBoolParam a switch given without a value
        /// reads as true, and a value of "1" or "0" reads as true or false.
        /// </summary>
        public const string DebugZE = "DebugZE";
        public const string WBTest = "WBTest";
        public const string KtSpecLog = "KtSpecLog";
        public const string ZeSpecLog = "ZeSpecLog";
        public const string UseNumericArgumentOnAxisX = "UseNumericArgumentOnAxisX";
        public const string PerformanceCpu = "PerformanceCpu";
        public const string PerformanceLog = "PerformanceLog";
        public const string PerformanceMaxThreads = "PerformanceMaxThreads";
        public const string PerformanceThreads = "PerformanceThreads";
        public const string PerformanceToStarter = "PerformanceToStarter";
        public const string PerformanceStopProgIdle = "PerformanceStopProgIdle";
        public const string PreloadWorkers = "PreloadWorkers";
        public const string SqlCeCompactAfterImport = "SqlCeCompactAfterImport";
        public const string DbReorgEachXxClose = "DbReorgEachXxClose";
        public const string PreviewDisableActiveX = "PreviewDisableActiveX";
        public const string InternalPdfViewer = "InternalPdfViewer";
        public const string ShowPdfPreviewOptions = "ShowPdfPreviewOptions";
        public const string DisableUpdateService = "DisableUpdateService";
        public const string MobseServer = "MobseServer";
        public const string MobseUseTestServer = "MobseUseTestServer";
        public const string InfoCenterTest = "InfoCenterTest";
        /// <summary>
        /// A name that is given more than once on the command line keeps its last value.
        /// </summary>
        public const string BetaEnte = "BetaEnte";
    }
}
