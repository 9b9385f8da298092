using Rendara.Core;
using Xunit;
using S = Rendara.Strings.S;

namespace Rendara.Tests;

public class StutterDetectiveTests
{
    [Fact]
    public void AdviceMatchesSuspectsByLowerCaseNameAndFallsBackToGeneric()
    {
        // Names are given in mixed case, so matching must ignore case.
        Assert.Equal(S.AdviceElectron, StutterDetective.Advice("Discord"));
        Assert.Equal(S.AdviceDefender, StutterDetective.Advice("MsMpEng"));
        Assert.Equal(S.AdviceIndexer, StutterDetective.Advice("SearchProtocolHost"));
        // A name with no known match must get the generic advice.
        Assert.Equal(S.AdviceGeneric, StutterDetective.Advice("somegame"));
    }
}
