// Stands in for Hypocrite's framework events.
using Prism.Events;

namespace Hypocrite.Core.Events
{
    /// <summary>Start-up work is done: the main window replaces the preview window.</summary>
    public class PreviewDoneEvent : PubSubEvent
    {
    }

    public class DialogOpenedEvent : PubSubEvent
    {
    }

    public class DialogClosedEvent : PubSubEvent
    {
    }

    /// <summary>Payload: true when no job is left (IWindowProgressService.IsDone).</summary>
    public class WindowProgressChangedEvent : PubSubEvent<bool>
    {
    }
}
