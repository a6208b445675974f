namespace Rendazo.DalraNex.Services
{
	using Rendazo.DalraNex.Services.Configurations;

	/// <summary>
	/// Erzeugt ein Tracking je Modul, um zu sehen welche Module verwendet wurden
	/// </summary>
	public static class ModuleTracker
	{
		/// <summary>
		/// Erhöht den Zähler, je nach übergebener ID
		/// </summary>
		public static void IncreaseModuleStart(TrackType type)
		{
			int moduleCounter = Config.GetIntProperty("ModuleTracker", GetKey(type), 0);
			// Written with machine scope, so the count is shared by every user on the computer.
			Config.SetProperty(Config.Scope.Machine, "ModuleTracker", GetKey(type), (moduleCounter + 1));
		}

		/// <summary>
		/// Prüft, ob das Modul benutzt wurde
		/// </summary>
		public static bool ModuleIsUsed(TrackType type)
		{
			// A module counts as used only from the second start onward; one start still returns
			// false.
			return Config.GetIntProperty("ModuleTracker", GetKey(type), 0) > 1;
		}

		/// <summary>
		/// Ermittelt den Config-Key anhand der ID
		/// </summary>
		private static string GetKey(TrackType type)
		{
			return "ModuleStart_" + type.ToString();
		}
	}
}
