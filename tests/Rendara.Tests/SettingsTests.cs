using System.IO;
using System.Text.Json;
using Rendara.Core;
using Xunit;

namespace Rendara.Tests;

public class SettingsTests
{
    [Fact]
    public void SavedSettingsLoadBackAndABrokenFileGivesDefaults()
    {
        // Uses a fresh temporary file, so no earlier settings file can affect the result.
        Settings.FilePath = Path.Combine(Directory.CreateTempSubdirectory("rendara-settings-").FullName, "settings.json");
        new Settings { Accent = "teal" }.Save();
        Assert.Equal("teal", Settings.Load().Accent);

        // Writes truncated JSON. Load must return defaults rather than throw.
        File.WriteAllText(Settings.FilePath, "{ \"App\": { \"Tray\": fal");

        var s = Settings.Load();

        // Comparing the serialized forms checks every property without Settings needing its own
        // equality.
        Assert.Equal(JsonSerializer.Serialize(new Settings()), JsonSerializer.Serialize(s));
    }
}
