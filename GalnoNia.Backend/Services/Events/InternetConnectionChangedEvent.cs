using Prism.Events;

namespace GalnoNia.Backend.Services.Events;

/// <summary>
/// Payload is true when a connection is present.
/// </summary>
public class InternetConnectionChangedEvent : PubSubEvent<bool>
{
}
