using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// The progress display of long runs. The progress window belongs to the WPF program; here the progress is
    /// logged.
    /// </summary>
    public static class ProgressProvider
    {
        public static void SetTitle(string title)
        {
            DefaultLogging.Log(RendazoLoggingCategory.Normal, "Fortschritt: " + title);
        }

        public static void StartProgress(bool abbrechbar)
        {
            DefaultLogging.Log(RendazoLoggingCategory.TraceData, "Fortschritt gestartet");
        }

        public static void SetProgress(double prozent)
        {
            DefaultLogging.Log(RendazoLoggingCategory.TraceData, string.Format("Fortschritt {0:0}%", prozent));
        }

        public static void SetMessage(string message)
        {
            DefaultLogging.Log(RendazoLoggingCategory.Normal, "Fortschritt: " + message);
        }

        public static void EndProgress()
        {
            DefaultLogging.Log(RendazoLoggingCategory.TraceData, "Fortschritt beendet");
        }
    }
}
