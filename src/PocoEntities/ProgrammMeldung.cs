using System;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.UI.Controls;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A message of the status bar, kept in its history.</summary>
    public class ProgrammMeldung : PocoBase, IMessageHistoryObject
    {
        public int ProgrammMeldungID { get; set; }

        public string Header { get; set; }

        public string Meldung { get; set; }

        public string Details { get; set; }

        public bool ShowDetails { get; set; }

        public bool Angezeigt { get; set; }

        /// <summary>The <see cref="HistoryMessageType"/> as a number.</summary>
        public int Klasse { get; set; }

        public DateTime? Datum { get; set; }

        public bool Gelesen { get; set; }

        /// <summary>The account the message is about, if any.</summary>
        public int? KontoID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsRead
        {
            get => Gelesen;
            set => Gelesen = value;
        }
    }
}
