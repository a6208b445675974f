/*
 * Prism pub-sub event that carries a GetAccountEventArgs payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Rendazo.DalraNex.Services.Events
{
    public class GetAccountEvent : PubSubEvent<GetAccountEventArgs>
    {
    }
}
