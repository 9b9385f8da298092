using System.Windows;
using System.Windows.Controls;

namespace Rendara.Pages;

/// <summary>
/// One page of the main window. MainWindow lists the pages in the navigation (Key, Title, Icon), builds a page
/// into <see cref="Root"/> the first time it is shown, and calls OnShow/OnHide as the user moves between pages
/// and Tick on its timer while the page is the current one.
/// </summary>
public abstract class KPage
{
    /// <summary>
    /// Each page's Key must be unique and must equal the constant other pages use to open it.
    /// </summary>
    public abstract string Key { get; }
    public abstract string Title { get; }
    public virtual string? Subtitle => null;
    /// <summary>Glyph shown in the navigation.</summary>
    public abstract string Icon { get; }

    /// <summary>The page content; MainWindow puts it into <see cref="Scroller"/>.</summary>
    public StackPanel Root { get; } = new();
    public ScrollViewer? Scroller { get; set; }
    /// <summary>
    /// Build appends to Root without clearing it, so a page must be built only once; this flag
    /// records that.
    /// </summary>
    public bool Built { get; set; }

    public abstract void Build();
    public virtual void OnShow() { }
    public virtual void OnHide() { }
    public virtual void Tick() { }
    /// <summary>Brings the part of the page holding a search hit into view (e.g. its tab).</summary>
    public virtual void Reveal(string id) { }

    /// <summary>The page title and subtitle at the top of Root, with an optional action on the right.</summary>
    protected void Header(UIElement? action = null)
    {
        var text = Ui.Stack(Ui.H1(Title));
        // A null or empty subtitle adds no line, so the title keeps no extra gap below it.
        if (!string.IsNullOrEmpty(Subtitle)) text.Children.Add(Ui.M(Ui.Muted(Subtitle, 13.5), 0, 5, 0, 0));
        var head = Ui.Add(Ui.Cols("*", "Auto"), text);
        if (action != null)
        {
            // Centres the action against the title block, which grows taller when a subtitle is
            // present.
            if (action is FrameworkElement fe) fe.VerticalAlignment = VerticalAlignment.Center;
            Ui.Add(head, Ui.At(action, 1));
        }
        // The 20-unit bottom margin separates the header from the page content.
        Root.Children.Add(Ui.M(head, 0, 0, 0, 20));
    }
}
