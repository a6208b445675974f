/*
 * Prism pub-sub event whose payload is an untyped object.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Rendazo.DalraNex.Services.Events
{
    public class KontoEinrichtungStartetEvent : PubSubEvent<object>
    {
    }
}
