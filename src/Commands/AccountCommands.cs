/*
 * Holds process-wide static commands for account creation, chip card reader setup and reading
 * money card data. Each command starts as a new, empty instance.
 */
using Rendazo.ApplicationModel.Commands;
using Microsoft.Practices.Prism.Commands;


namespace Rendazo.DalraNex.Services.Commands
{
   public class AccountCommands
   {
      public static CompositeCommand OpenAccountWizzardAndCreateAccount { get; set; } = new();

      public static CompositeCommandReplacement SetupChipCardReader { get; set; } = new();

      public static CompositeCommandReplacement ReadDataFromMoneyCard { get; set; } = new();
   }
}
