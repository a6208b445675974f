/*
 * Carries a booking together with a filter identifier as one command argument.
 */
using Rendazo.DalraNex.Services.PocoEntities;
using System;

namespace Rendazo.DalraNex.Services.Commands
{
	public class RegelAusBuchungParams
	{
		#region --- Public Properties ---
		public Buchung Booking { get; set; }
		public Guid FilterGuid { get; set; }

		#endregion
	}
}
