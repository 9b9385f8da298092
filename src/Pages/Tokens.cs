namespace Rendara.Pages;

/// <summary>Colour keys (App.xaml brushes) for Ui.B.</summary>
public static class Tokens
{
    public const string TextPrimary = "Text";
}
