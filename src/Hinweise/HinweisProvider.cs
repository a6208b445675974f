using System;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;

namespace Rendazo.DalraNex.Services.Hinweise
{
    /// <summary>
    /// Shows the program's notices. The notice window belongs to the WPF program, which hands in its display as
    /// <see cref="Anzeige"/>; every notice is logged. Without a display no answer is given (0).
    /// </summary>
    public static class HinweisProvider
    {
        /// <summary>The program's notice display: gets the id and the text, returns the code of the button pressed.</summary>
        public static Func<int, string, int> Anzeige { get; set; }

        public static int Show(int hinweis)
        {
            return Show(hinweis, null);
        }

        public static int Show(int hinweis, string text)
        {
            DefaultLogging.Log(RendazoLoggingCategory.Normal, string.Format("Hinweis {0}: {1}", hinweis, text));
            return Anzeige?.Invoke(hinweis, text) ?? 0;
        }
    }
}
