/*
 * Lists the app theme choices: dark, light, or follow the system setting.
 */
namespace GalnoNia.Backend.DataHolders;

public enum Theme
{
    Dark,

    Light,

    System
}
