/*
 * Provides two shared composite commands, CallProgrammbereich and its delayed variant, each
 * created once per process.
 */
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services.Commands
{
   public class ProgrammbereichCommands
   {
      public static CompositeCommand CallProgrammbereich { get; } = new();

      public static CompositeCommand CallProgrammbereichDelayed { get; } = new();
   }
}
