// Stand-in for the maker's general library Rendazo.Utils (publish/subscribe part), which cannot be had: the
// base of published arguments and the subscriber interface.
namespace Rendazo.Utils.Interfaces
{
    public class PublishArgs
    {
    }

    public interface ISubscriber
    {
        void SubscriberProc(PublishArgs args);
    }
}
