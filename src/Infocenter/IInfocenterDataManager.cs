using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Infocenter
{
    /// <summary>Collects the client, licence and usage data for the info centre.</summary>
    public interface IInfocenterDataManager
    {
        /// <summary>Fills the properties; read them afterwards.</summary>
        void CollectData();

        List<string> InfoCenterPlugins { get; }

        int RendazoDrm_Payload { get; }

        bool RendazoDrm_IsRegistered { get; }

        string RendazoDrm_ProductSerial { get; }

        string RendazoDrm_AdvertisementCodeNumber { get; }

        System.DateTime RendazoDrm_ExpirationDate { get; }

        string RendazoDrm_SubscriptionStatus { get; }

        System.Version OperatingSystem_Version { get; }

        string OperatingSystem_Platform { get; }

        List<System.Guid> ClientInfo_ReadMessages { get; }

        List<System.Guid> ClientInfo_ReceivedMessages { get; }

        System.DateTime? ClientInfo_DataProcessingAgreementIssuedOn { get; }

        System.DateTime? ClientInfo_LastLogin { get; }

        int ClientInfo_UsageDaysBrutto { get; }

        int ClientInfo_UsageDaysNetto { get; }

        int ClientInfo_UsageCount { get; }

        string ClientInfo_MailAddress { get; }

        string ClientInfo_PushToken { get; }

        string ClientInfo_CustomerNumber { get; }

        string ClientInfo_RendazoAccount { get; }

        string ClientInfo_LanguageCode { get; }

        System.Guid ClientInfo_UserId { get; }

        System.Guid ClientInfo_ClientId { get; }

        string ProductInfo_Product { get; }

        string ProductInfo_Derivative { get; }

        string ProductInfo_Edition { get; }

        System.Version ProductInfo_Version { get; }

        string ProductInfo_Partner { get; }
    }
}
