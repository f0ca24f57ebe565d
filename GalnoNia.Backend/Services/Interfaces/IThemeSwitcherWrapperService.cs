using GalnoNia.Backend.DataHolders;

namespace GalnoNia.Backend.Services.Interfaces;

/// <summary>
/// Theme switching with Theme.System resolved to the platform's light or dark variant.
/// </summary>
public interface IThemeSwitcherWrapperService
{
    Theme CurrentTheme { get; }
    void ChangeTheme(Theme theme);
}
