/*
 * Builds the six choices once, in the constructor, from today's date, so an instance kept past
 * midnight keeps the dates of the day it was built.
 */
using System;
using System.Collections.ObjectModel;

namespace Rendazo.DalraNex.Services.Configurations.Einstellungen
{
    /// <summary>The choices of how long status messages are kept, counted back from today.</summary>
    public class VerlaufsIntervalle : Collection<VerlaufIntervall>
    {
        public VerlaufsIntervalle()
        {
            DateTime heute = DateTime.Today;
            Add(new VerlaufIntervall("1 Woche", heute.AddDays(-7)));
            Add(new VerlaufIntervall("2 Wochen", heute.AddDays(-14)));
            // AddMonths clamps the day to the length of the target month: from 31 March, "1 Monat"
            // starts on 28 or 29 February.
            Add(new VerlaufIntervall("1 Monat", heute.AddMonths(-1)));
            Add(new VerlaufIntervall("2 Monate", heute.AddMonths(-2)));
            Add(new VerlaufIntervall("6 Monate", heute.AddMonths(-6)));
            Add(new VerlaufIntervall("1 Jahr", heute.AddYears(-1)));
        }
    }
}
