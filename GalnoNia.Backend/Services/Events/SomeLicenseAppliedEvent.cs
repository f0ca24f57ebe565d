using Prism.Events;

namespace GalnoNia.Backend.Services.Events;

/// <summary>
/// Has no payload. Subscribers re-read whatever license state they need.
/// </summary>
public class SomeLicenseAppliedEvent : PubSubEvent
{
}
