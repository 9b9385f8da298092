using Rendara.Core;
using Rendara.Pages;
using Xunit;
using Lc = Rendara.Loc.Strings;

namespace Rendara.Tests;

// MainWindow navigates and files tweaks with aba.ahi's ids, the pages answer with their own providers:
// a key that differs between the two leaves a page unreachable or a tweak on no page.
public class StringTableTests
{
    static string Ahi(string id) => (string)typeof(T).Assembly.GetType("aba.ahi")!.GetMethod(id)!.Invoke(null, null)!;

    [Fact]
    public void PageKeysCategoriesAndCleanFieldsAgreeAcrossProviders()
    {
        Assert.Equal(Ahi("Bj"), Keys.HomeKey);
        Assert.Equal(Ahi("bT"), Keys.SystemPage);
        Assert.Equal(Ahi("bu"), Rendara.Lang.Language.P_Startup);
        Assert.Equal(Ahi("bN"), Rendara.Lang.Language.P_StutterPage);
        Assert.Equal(Ahi("Bc"), Strings.El("CDxZ"));
        Assert.Equal(Ahi("Q"), Lc.PgFpsK);
        Assert.Equal(Ahi("bo"), HardwareText._("hw"));
        Assert.Equal(Ahi("br"), Rendara.Lang.Sx.Ux.Memory);
        Assert.Equal(Ahi("Cc"), PageKeys.Profile);
        Assert.Equal(Ahi("BM"), HardwareText._("home_system"));
        Assert.Equal(T.of, HardwareText._("lbl_display"));

        Assert.Equal(Ahi("BA"), Strings.El("Cdxu"));
        Assert.Equal(Ahi("Ba"), Strings.El("Aw0aAQQDE0weGA=="));
        Assert.Equal(Ahi("BC"), Tweaks.Win32Compat);

        var s = self_strings.Instance();
        Assert.Equal(Ahi("nk"), self_queries.Instance().DoClean());
        Assert.Equal(new[] { Ahi("mu"), Ahi("mH"), Ahi("mF"), Ahi("nL") }, new[] { s.Str4276(), s.Str4272(), s.Str4273(), s.Str4278() });
    }
}
