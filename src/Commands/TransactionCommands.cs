/*
 * Holds transaction-view command hubs; three have setters, so replacing one detaches the handlers
 * registered on the old instance, while the fourth stays fixed.
 */
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services.Commands
{
	public class TransactionCommands
	{
		#region Commands

		public static CompositeCommand OpenTransactionsByKontoID { get; set; } = new CompositeCommand();
		public static CompositeCommand OpenExpectedTransactionsByKontoID { get; set; } = new CompositeCommand();

		public static CompositeCommand ActivateBuchungsverwaltungByBuchung { get; set; } = new CompositeCommand();
		public static CompositeCommand OpenTransactionInZahlungsverwaltungCommand { get; } = new CompositeCommand();
		#endregion
	}
}
