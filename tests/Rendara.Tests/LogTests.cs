using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class LogTests
{
    [Fact]
    public void DescribeUnwrapsAggregateAndEmptyWrappers()
    {
        var inner = new InvalidOperationException("engine gone");
        // Both the AggregateException and the whitespace-only wrapper are passed over to reach the
        // inner exception.
        var text = Log.Describe(new AggregateException(new Exception(" ", inner)));

        Assert.StartsWith("InvalidOperationException: engine gone [0x", text);
    }
}
