using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rendazo.DalraNex.Services.Base
{
    /// <summary>
    /// The switches of the program's command line (/Name, -Name, /Name=Wert or /Name:Wert), read once. It is used
    /// in static initialisers, so it never throws: what cannot be read counts as not given.
    /// </summary>
    public class CommandArguments
    {
        private static readonly Lazy<CommandArguments> _instance = new Lazy<CommandArguments>(() => new CommandArguments(ReadCommandLine()));

        private readonly Dictionary<string, string> _arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static CommandArguments Instance => _instance.Value;

        internal CommandArguments(IEnumerable<string> args)
        {
            foreach (var arg in args)
            {
                if (string.IsNullOrEmpty(arg) || (arg[0] != '/' && arg[0] != '-'))
                {
                    continue;
                }
                var text = arg.TrimStart('/', '-');
                var trenner = text.IndexOfAny(new[] { '=', ':' });
                var name = trenner < 0 ? text : text.Substring(0, trenner);
                if (name.Length > 0)
                {
                    _arguments[name] = trenner < 0 ? null : text.Substring(trenner + 1);
                }
            }
        }

        private static IEnumerable<string> ReadCommandLine()
        {
            try
            {
                var args = Environment.GetCommandLineArgs();
                // The first entry is the program itself.
                return args.Length > 1 ? new List<string>(args).GetRange(1, args.Length - 1) : new List<string>();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public bool Contains(string arg)
        {
            return arg != null && _arguments.ContainsKey(arg);
        }

        /// <summary>A switch without a value counts as true; a value that is no bool gives the default.</summary>
        public bool GetBoolParam(string arg, bool defaultValue)
        {
            if (!Contains(arg))
            {
                return defaultValue;
            }
            var value = _arguments[arg];
            if (value == null)
            {
                return true;
            }
            if (bool.TryParse(value, out var result))
            {
                return result;
            }
            return value == "1" || (value != "0" && defaultValue);
        }

        public int GetIntParam(string arg, int defaultValue)
        {
            return Contains(arg) && int.TryParse(_arguments[arg], NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
                ? result
                : defaultValue;
        }

        /// <summary>The value of the switch, in lower case if <paramref name="toLower"/> is set.</summary>
        public string GetStringParam(string arg, bool toLower, string defaultValue)
        {
            var value = Contains(arg) ? _arguments[arg] : null;
            if (value == null)
            {
                return defaultValue;
            }
            return toLower ? value.ToLowerInvariant() : value;
        }
    }
}
