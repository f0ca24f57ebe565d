using GalnoNia.Backend.Utils;
using GalnoNia.NativeConcrete.Utils;
using Xunit;

namespace GalnoNia.Tests.Platform;

public class PlatformTests
{
    [Fact]
    public async Task LinuxIdentifierIsStableSha1Hex()
    {
        var service = new LinuxServiceFactory().GetManagementService();
        await service.InitTaskAsync();
        var first = service.GetIdentifier();
        // A second init must not change the identifier.
        await service.InitTaskAsync();

        // 40 lowercase hex digits, the 20 bytes of a SHA-1 hash.
        Assert.Matches("^[0-9a-f]{40}$", first);
        Assert.Equal(first, service.GetIdentifier());
        Assert.Equal(Environment.UserName, service.GetPcName());
    }

    [Fact]
    public void PlatformFolderIsOneTheServerServes()
    {
        var folder = CommonHelper.GetPlatformFolderName();

        Assert.Contains(folder, new[] { "linux", "linuxarm64" });
        Assert.True(Directory.Exists(Path.Combine(TestServer.Data, "Products/demo/v1", folder)));
    }
}
