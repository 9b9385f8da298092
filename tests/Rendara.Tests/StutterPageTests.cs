using System.Reflection;
using Rendara.Pages;
using Xunit;
using S = Rendara.Strings.S;

namespace Rendara.Tests;

public class StutterPageTests
{
    [Fact]
    public void EveryFactorTheDetectiveReportsGetsItsOwnExplanation()
    {
        // Factor is private, so a rename only fails here, at run time, with
        // NullReferenceException.
        var explain = typeof(StutterPage).GetMethod("Factor", BindingFlags.NonPublic | BindingFlags.Static)!;
        string Of(string factor) => (string)explain.Invoke(null, [factor])!;
        var causes = new[] { S.FactorGameLoad, S.FactorPowerLimit, S.FactorNoMemory, S.FactorDriverDpc }.Select(Of).ToList();
        // No two factors may share an explanation, and none may reuse the text for an unexplained
        // stutter.
        Assert.Equal(4, causes.Distinct().Count());
        Assert.DoesNotContain(Of(S.FactorUnexplained), causes);
    }
}
