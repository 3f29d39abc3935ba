/*
 * Drives the QuickNavigation dialog that a PagingItem opens, either setting a filter or turning
 * the page, and checks what the plugin then shows and saves.
 */
using System.Windows.Forms;
using gdSollaRio2;
using Xunit;

public class PagingItemTests : Gadget
{
    [Fact]
    public void ApplySavesTheCriteriaThatInitNewReadsBack()
    {
        SamplePlugin plugin = Start(p => Items<MessageItem>(p).Length == 2);
        // The handler is set before OpenItem because the dialog is modal: OpenItem returns only
        // after the timer's action has clicked OK or Cancel.
        WhenDialogOpens<QuickNavigation>(dlg =>
        {
            ((ComboBox)Find(dlg, "cmbFilter1Type")).SelectedItem = "Issuer";
            ((ComboBox)Find(dlg, "cmbFilter1Op")).SelectedItem = "contains";
            Find(dlg, "txtFilter1Query").Text = "bank";
            ((Button)dlg.AcceptButton).PerformClick();
        });
        Items<PagingItem>(plugin)[0].OpenItem();

        Assert.Equal(6, SamplePlugin.CurrentPage.Elements.Count);
        Assert.Equal(5, Items<MainContentItem>(plugin).Length);
        Assert.Empty(Items<MessageItem>(plugin));

        // InitNew reads the saved criteria back into CurrentPage, where Issuer is stored as field
        // "e".
        plugin.InitNew();
        Search.SearchInfo saved = (Search.SearchInfo)SamplePlugin.CurrentPage.SearchInfos[0];
        Assert.Equal("e", saved.Field);
        Assert.Equal("contains", saved.Operation);
        Assert.Equal("bank", saved.Key);
    }

    [Fact]
    public void PageChangeShowsTheNextFiveCards()
    {
        // An empty key and no field select every card, so there are cards enough for a second
        // page.
        SaveCriteria(new Search.SearchInfo("", null, Search.DataType.String, null, SortOrder.None));
        SamplePlugin plugin = Start(p => Items<MainContentItem>(p).Length > 0);
        WhenDialogOpens<QuickNavigation>(dlg =>
        {
            ((Button)Find(dlg, "btnPagingR")).PerformClick();
            ((Button)dlg.CancelButton).PerformClick();
        });
        Items<PagingItem>(plugin)[0].OpenItem();

        Assert.Equal(1, SamplePlugin.CurrentPage.PageIndex);
        Assert.Equal(10, SamplePlugin.CurrentIndex);
        MainContentItem[] shown = Items<MainContentItem>(plugin);
        Assert.Equal(5, shown.Length);
        Assert.Same(((Page)SamplePlugin.CurrentPage.Elements[5]).ContentItem, shown[0]);
    }
}
