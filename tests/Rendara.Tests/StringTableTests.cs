using Rendara.Core;
using Rendara.Pages;
using Xunit;
using static Rendara.Tests.AbaAhi;
using Lc = Rendara.Loc.Strings;

namespace Rendara.Tests;

// MainWindow navigates and files tweaks with aba.ahi's ids, the pages answer with their own providers:
// a key that differs between the two leaves a page unreachable or a tweak on no page.
public class StringTableTests
{
    [Fact]
    public void PageKeysCategoriesAndCleanFieldsAgreeAcrossProviders()
    {
        // Each pair must be the exact same string. If one side changes, the other must change with
        // it.
        Assert.Equal(A("Bj"), Keys.HomeKey);
        Assert.Equal(A("bT"), Keys.SystemPage);
        Assert.Equal(A("bu"), Rendara.Lang.Language.P_Startup);
        Assert.Equal(A("bN"), Rendara.Lang.Language.P_StutterPage);
        Assert.Equal(A("Bc"), Strings.El("CDxZ"));
        Assert.Equal(A("Q"), Lc.PgFpsK);
        Assert.Equal(A("bo"), HardwareText._("hw"));
        Assert.Equal(A("br"), Rendara.Lang.Sx.Ux.Memory);
        Assert.Equal(A("Cc"), PageKeys.Profile);
        Assert.Equal(A("BM"), HardwareText._("home_system"));
        // T.of is compared as it stands, without an A lookup.
        Assert.Equal(T.of, HardwareText._("lbl_display"));

        Assert.Equal(A("BA"), Strings.El("Cdxu"));
        Assert.Equal(A("Ba"), Strings.El("Aw0aAQQDE0weGA=="));
        Assert.Equal(A("BC"), Tweaks.Win32Compat);

        var s = self_strings.Instance();
        Assert.Equal(A("nk"), self_queries.Instance().DoClean());
        // The array comparison checks order too: each Str method is paired with the id in the same
        // position.
        Assert.Equal(new[] { A("mu"), A("mH"), A("mF"), A("nL") }, new[] { s.Str4276(), s.Str4272(), s.Str4273(), s.Str4278() });
    }
}
