/*
 * Carries the name that EventDispatcher uses to pick which listeners to call.
 */
namespace Fenranor.Infrastructure.Event
{
    public class EventBase
    {
        public EventBase(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; }
    }
}
