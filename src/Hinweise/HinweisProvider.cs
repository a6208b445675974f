using System;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Hinweise
{
    /// <summary>
    /// Shows the program's notices and questions. The dialog is the host's: it is handed in as ShowDialog and
    /// returns the id of the answer chosen; without a host nothing is shown and no answer (0) is given.
    /// </summary>
    public static class HinweisProvider
    {
        /// <summary>The host's notice dialog: notice id and text, returns the answer id.</summary>
        public static Func<int, string, int> ShowDialog { get; set; }

        public static int Show(int hinweisId)
        {
            return Show(hinweisId, null);
        }

        public static int Show(int hinweisId, string text)
        {
            DefaultLogging.LogExceptionMessage("Hinweis " + hinweisId + (text != null ? ": " + text : string.Empty));
            return ShowDialog?.Invoke(hinweisId, text) ?? 0;
        }
    }
}
