using System;
using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Infocenter.Plugin.Interfaces
{
    /// <summary>The banking data sent to the info centre: error report ids and the bank accesses.</summary>
    public interface ILetstradePlugin
    {
        string Version { get; set; }

        ICollection<Guid> ErrorReportingIds { get; }

        ICollection<IBankAccessModel> BankAccessItems { get; }
    }
}
