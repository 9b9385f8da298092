using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class AntiCheatTests
{
    [Fact]
    public void ProtectedGamesAreThePresetsThatNameAnAntiCheat()
    {
        var game = GamePreset.All.First(g => !string.IsNullOrEmpty(g.AntiCheat));

        // The check must accept a preset's exe name with ".exe" added.
        Assert.True(AntiCheat.IsProtected(game.Exe + ".exe"));
        Assert.False(AntiCheat.IsProtected("notepad"));
    }
}
