using System;
using System.Linq;

namespace Rendazo.DalraNex.Services.Base
{
    /// <summary>The switches the program was started with, read once from the command line.</summary>
    public class CommandArguments
    {
        private static CommandArguments _instance;

        private readonly string[] _arguments;

        private CommandArguments(string[] arguments)
        {
            _arguments = arguments ?? new string[0];
        }

        public static CommandArguments Instance
        {
            get { return _instance ?? (_instance = new CommandArguments(ReadArguments())); }
        }

        /// <summary>True when the program was started with the switch (with or without a leading '/' or '-').</summary>
        public bool Contains(string argument)
        {
            return _arguments.Any(a => string.Equals(a.TrimStart('/', '-').Split('=', ':')[0], argument, StringComparison.OrdinalIgnoreCase));
        }

        private static string[] ReadArguments()
        {
            try
            {
                return Environment.GetCommandLineArgs().Skip(1).ToArray();
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }
}
