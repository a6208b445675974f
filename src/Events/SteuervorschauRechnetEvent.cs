/*
 * Prism pub-sub event that publishes a single bool value.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Rendazo.DalraNex.Services.Events
{
    public class SteuervorschauRechnetEvent : PubSubEvent<bool>
    {
    }
}
