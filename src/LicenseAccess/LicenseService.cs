using System;
using Rendazo.DalraNex.Services.Configurations;

namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>
    /// The licence and product data of the program. Nothing here holds a licence and none is made: no feature is
    /// allowed, there is no trial, and subscription, activation and serial values are empty.
    /// </summary>
    public static class LicenseService
    {
        public static ProduktConfig ProduktConfig { get; } = new ProduktConfig();

        /// <summary>The client GUID of the banking engine, created on first read and kept per machine.</summary>
        public static string LtGuid
        {
            get
            {
                string guid = Config.GetStringProperty("LetsTrade", "ClientGuid", string.Empty);
                if (string.IsNullOrEmpty(guid))
                {
                    guid = Guid.NewGuid().ToString();
                    Config.SetProperty(Config.Scope.Machine, "LetsTrade", "ClientGuid", guid);
                }
                return guid;
            }
        }

        public static string Seriennummer => string.Empty;

        /// <summary>The advertising code number of the licence.</summary>
        public static string WKZ => string.Empty;

        public static DateTime? SubscriptionEnd => null;

        public static DateTime? ActivationDate => null;

        public static RendazoDrmAboStatus AboStatus => RendazoDrmAboStatus.None;

        public static bool IsTrial => false;

        public static bool Unlimited => false;

        public static LicensePayload ActivePayload => LicensePayload.None;

        /// <summary>Whole days since activation, 0 without an activation.</summary>
        public static int CheckActivationDuration => ActivationDate.HasValue ? (DateTime.Today - ActivationDate.Value).Days : 0;

        /// <summary>True while the program can still be registered.</summary>
        public static bool CanDoRegistration()
        {
            return true;
        }

        /// <summary>Whether the securities price service is booked.</summary>
        public static bool WertpapierKursaktualisierungErlaubt(bool silent)
        {
            return false;
        }

        /// <summary>Whether online banking is licensed.</summary>
        public static bool CheckIfBankingAllowed(bool silent)
        {
            return false;
        }
    }
}
