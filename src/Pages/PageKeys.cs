namespace Rendara.Pages;

/// <summary>Key of the Profile page (MainWindow opens it from the profile card); also its nav icon name.</summary>
public static class PageKeys
{
    /// <summary>
    /// Also used as the page's Icon, so changing it changes both the key and the nav icon.
    /// </summary>
    public const string Profile = "profile";
}
