/*
 * Operating system and process architecture pairs recognised at runtime; Unknown (0) covers
 * everything else.
 */
namespace GalnoNia.Native.DataHolders;

public enum PlatformType
{
  Unknown = 0,
  Windows = 1,
  MacOS = 2,
  Linux = 3,
  Windows32 = 4,
  MacOSArm64 = 5,
  LinuxArm64 = 6
}
