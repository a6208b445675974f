/*
 * Provides application-wide command hubs as static properties, so modules that register handlers
 * and code that executes the commands never reference each other directly. Most hubs have no
 * setter, so each instance is created once when the class is first used and stays for the process.
 * With no handler registered, executing a Prism CompositeCommand does nothing, so a caller cannot
 * tell whether anything reacted.
 */
using Rendazo.ApplicationModel.Commands;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Base;
using Rendazo.DalraNex.Services.PocoEntities;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services.Commands
{
	/// <summary>
	/// Not declared static, yet it has only static members, so an instance carries no state of its
	/// own.
	/// </summary>
	public class MainCommands
	{
		#region --- Public Properties ---
		#region Commands

		/// <summary>
		/// Commands built as CompositeCommandReplacement come from the Rendazo.ApplicationModel
		/// library, while the rest are Prism CompositeCommand; keep the type when moving a command,
		/// because the two are not interchangeable for registered handlers.
		/// </summary>
		public static CompositeCommandReplacement ShowBackupDialogCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement ShowGehaltsrechnerCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommand ShowDatenImportDialogCommand { get; } = new CompositeCommand();

		public static CompositeCommandReplacement ActivateZahlungsverwaltungByArg { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement OpenProgramLinkCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement RegisterAnsichtMenuCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement ReloadLtCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement AuftragSendenStartenCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement ActivateAdressverwaltungByBuchungCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommandReplacement MakeUmsatzabfrageCommand { get; } = new CompositeCommandReplacement();

		/// <summary>
		/// Unlike the hubs around it, this one has a setter: assigning a new instance leaves
		/// handlers registered on the old one unreachable through the property, so any replacement
		/// must happen before modules register.
		/// </summary>
		public static CompositeCommand NavigateToModuleByErinnerungCommand { get; set; } = new CompositeCommand();

		public static CompositeCommand CreateOrEditErinnerungCommand { get; } = new CompositeCommand();

		public static CompositeCommand DeleteErinnerungCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActiveTermninverwaltungByErinnerung { get; } = new CompositeCommand();

		public static CompositeCommand ActivateDokumentenverwaltungByDokumentCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateAdressverwaltungByAdresseCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateWertpapiereByOrderCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateSachwertDepotByDepotCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateVersicherungsdepotByDepotCommand { get; } = new CompositeCommand();

		public static CompositeCommand CreateOrderForSachAndVersicherungsdepotCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActiveBudgetverwaltungByBudget { get; } = new CompositeCommand();

		public static CompositeCommand ActiveAuswertungByGuidCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateAuswertungByArgs { get; } = new CompositeCommand();

		public static CompositeCommand ActiveFinanzprognoseByArgsCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateSteuervorschauBySteuerjahrCommand { get; } = new CompositeCommand();

		/// <summary>
		/// WebHelper.CheckForProxyAuthentication executes this with the target URL when a proxy
		/// requires authentication, and any exception a handler throws is logged there rather than
		/// passed on.
		/// </summary>
		public static CompositeCommand AskForProxyCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActiveKontoverwaltungByKontoCommand { get; } = new CompositeCommand();

		public static CompositeCommand ActivateOnlinecenterByAccountCommand { get; } = new CompositeCommand();

		public static CompositeCommandReplacement ActivateWohnnebenkostenByZaehler { get; } = new CompositeCommandReplacement();
		/// <summary>
		/// The CreateNew hubs here use the Replacement type while the Activate hubs below use
		/// Prism's, so register handlers of the matching kind.
		/// </summary>
		public static CompositeCommandReplacement CreateNewTankbelegCommand { get; } = new CompositeCommandReplacement();
		public static CompositeCommandReplacement CreateNewDokumentCommand { get; } = new CompositeCommandReplacement();
		public static CompositeCommandReplacement CreateNewVerbrauchCommand { get; } = new CompositeCommandReplacement();

		public static CompositeCommand ActivateFahrzeugeByTankbeleg { get; } = new CompositeCommand();
		public static CompositeCommand ActivateFahrzeugeByFahrzeug { get; } = new CompositeCommand();
		public static CompositeCommand ActivateVertragsverwaltungByVertragCommand { get; } = new CompositeCommand();

		/// <summary>
		/// WebHelper.CallUrl executes this with the URL instead of opening an external browser when
		/// the built-in browser setting is on, the licence allows it and useExtern is false, and
		/// CallUrl then reports success whether or not a handler ran.
		/// </summary>
		public static CompositeCommand OpenWebPageCommand { get; } = new CompositeCommand();

		/// <summary>
		/// Öffnet den Dialog zum melden von Supportanfragen
		/// </summary>
		public static CompositeCommand ShowSupportDialogCommand { get; } = new CompositeCommand();

		#endregion
		#endregion
	}
}
