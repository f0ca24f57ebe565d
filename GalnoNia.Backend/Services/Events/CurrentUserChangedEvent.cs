using Prism.Events;
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Services.Events;

/// <summary>
/// Carries the new User to subscribers.
/// </summary>
public class CurrentUserChangedEvent : PubSubEvent<User>
{
}
