/*
 * Holds one tweak's descriptive text and state flags, with computed properties that combine those
 * flags with app-wide settings.
 */
namespace Rendara;

public sealed class Tweak
{
    public string Id;
    public string Cat;
    public string Name;
    public string Desc;
    public string Level;
    public bool Rec;
    public bool Reboot;
    public bool Show;
    public bool NoFull;
    public bool Active;
    public bool Busy;
    public bool Failed;

    /// <summary>
    /// True only for an active tweak that needs a reboot and whose Id is on the settings'
    /// pending-restart list; false when no settings are loaded.
    /// </summary>
    public bool PendingReboot => Reboot && Active && (App.Set?.App.PendingRestart.Contains(Id) ?? false);

    public bool Excluded => App.IsExcluded(Id);

    public bool InFull => Show && Rec && !Excluded;

    public string Why = "";
    public string Error = "";
}
