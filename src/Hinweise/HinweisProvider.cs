using System;
using System.Collections.Generic;
using System.Linq;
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
        private static readonly Dictionary<string, string> Parameter = new Dictionary<string, string>();

        /// <summary>The program's notice display: gets the id and the text, returns the code of the button pressed.</summary>
        public static Func<int, string, int> Anzeige { get; set; }

        public static void SetParameter(string name, string value)
        {
            Parameter[name] = value;
        }

        public static int Show(int hinweis)
        {
            return Show(hinweis, null);
        }

        public static int Show(int hinweis, string text)
        {
            var parameter = string.Join(", ", Parameter.Select(p => p.Key + "=" + p.Value));
            Parameter.Clear();
            DefaultLogging.Log(RendazoLoggingCategory.Normal, string.Format("Hinweis {0}: {1} {2}", hinweis, text, parameter));
            return Anzeige?.Invoke(hinweis, text ?? parameter) ?? 0;
        }
    }
}
