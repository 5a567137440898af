// Stand-in for Caliburn.Micro 3.x IEventAggregator/EventAggregator: registered by the
// applications; no member of it is called.
namespace Caliburn.Micro
{
    public interface IEventAggregator
    {
    }

    public class EventAggregator : IEventAggregator
    {
    }
}
