/*
 * Groups payment-order command hubs that mix Prism CompositeCommand and
 * CompositeCommandReplacement instances; each is created once and has no setter, so handlers
 * registered on it stay attached.
 */
using Rendazo.ApplicationModel.Commands;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services.Commands
{
	public class PaymentTransactionCommands
	{
		#region Commands

		public static CompositeCommand PaymentTransactionCommand { get; } = new CompositeCommand();

		public static CompositeCommand PaymentTransactionFromXAMLCommand { get; } = new CompositeCommand();

		public static CompositeCommand LoadPrepaidCommand { get; } = new CompositeCommand();

		/// <summary>
		/// From here on the hubs are the Replacement type, so handlers must match that type rather
		/// than Prism's.
		/// </summary>
		public static CompositeCommandReplacement AuftragZurueckstellenCommand { get; } = new CompositeCommandReplacement();        
		public static CompositeCommandReplacement AuftragBearbeitenCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement DeleteByTransaction { get; } = new CompositeCommandReplacement();
		public static CompositeCommandReplacement AuftragSendenDialogCommand { get; } = new CompositeCommandReplacement();
		public static CompositeCommandReplacement OpenOnlinecenterByAusgangskorbCommand { get; } = new CompositeCommandReplacement();

		#endregion
	}
}
