using System;

namespace Rendazo.DalraNex.Services.Auswertung.Interfaces
{
    /// <summary>A report the user can open: its id, name and group.</summary>
    public class AuswertungParameter
    {
        public Guid ModelId { get; set; }

        public string Name { get; set; }

        public string Group { get; set; }

        public bool GroupVisible { get; set; }
    }
}
