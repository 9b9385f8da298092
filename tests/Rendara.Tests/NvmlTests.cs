using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class NvmlTests
{
    [Fact]
    public void UnavailableWithoutTheLibraryAndReadsGiveNoValues()
    {
        Assert.False(Nvml.Available);
        var r = Nvml.Read();
        Assert.Equal(-1, r.Temp);
        Assert.Equal(-1, r.Fan);
    }
}
