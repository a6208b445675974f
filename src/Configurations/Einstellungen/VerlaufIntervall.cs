using System;

namespace Rendazo.DalraNex.Services.Configurations.Einstellungen
{
    /// <summary>A choice of how long status messages are kept: its text and the start of the kept window.</summary>
    public class VerlaufIntervall
    {
        public VerlaufIntervall(string bezeichnung, DateTime von)
        {
            Bezeichnung = bezeichnung;
            Von = von;
        }

        /// <summary>The text stored in <see cref="VerlaufsEinstellungen.Intervall"/>.</summary>
        public string Bezeichnung { get; }

        /// <summary>Messages older than this are deleted.</summary>
        public DateTime Von { get; }
    }
}
