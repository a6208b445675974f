using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Infocenter
{
    /// <summary>Collects the client, licence and usage data for the info centre.</summary>
    public interface IInfocenterDataManager
    {
        /// <summary>Fills the properties; read them afterwards.</summary>
        void CollectData();

        List<string> InfoCenterPlugins { get; }

        string RendazoDrm_SubscriptionStatus { get; }

        List<System.Guid> ClientInfo_ReceivedMessages { get; }

        System.Guid ClientInfo_UserId { get; }

        string ProductInfo_Edition { get; }
    }
}
