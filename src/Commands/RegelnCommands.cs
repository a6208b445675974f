/*
 * Exposes a single Replacement-type command hub, created once and never reassigned.
 */
using Rendazo.ApplicationModel.Commands;

namespace Rendazo.DalraNex.Services.Commands
{
	public static class RegelnCommands
	{
		public static CompositeCommandReplacement RegelAusBuchungCommand { get; } = new CompositeCommandReplacement();
	}
}
