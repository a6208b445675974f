using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Infocenter.Plugin.Interfaces
{
    /// <summary>The bank access of one account.</summary>
    public interface IBankAccessModel
    {
        string BankCode { get; set; }

        string Bic { get; set; }

        string AccountType { get; set; }

        string SecurityMethods { get; set; }

        string Url { get; set; }

        string FinTsVersion { get; set; }

        string AccessType { get; set; }

        /// <summary>The business transactions the account supports.</summary>
        ICollection<string> SupportedGvs { get; }
    }
}
