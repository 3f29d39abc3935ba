/*
 * Runs SamplePlugin end to end against CardServer through the Gadget base. Each test saves
 * criteria or none, starts the plugin and pumps its timers until the awaited items appear. It then
 * checks the content items, the details view, recovery from a feed that does not answer, and which
 * addresses OpenItem passes to the browser.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using gdSollaRio2;
using Interop.GoogleDesktopDisplay;
using Xunit;

public class GadgetTests : Gadget
{
    /// <summary>
    /// OnDetailsView must return false for a view to be given, since the host shows nothing when it
    /// returns true, and the control must be a DetailsView or the cast throws.
    /// </summary>
    private static DetailsView Details(MainContentItem item)
    {
        string title;
        GoogleDesktopDisplayDetailsViewFlags flags;
        object control;
        Assert.False(item.OnDetailsView(out title, out flags, out control));
        return (DetailsView)control;
    }

    [Fact]
    public void StartWithSavedCriteriaShowsTheCardsAfterTheDownload()
    {
        SamplePlugin plugin = StartWith("t", "=", "0");
        Assert.Equal(3, Items<MainContentItem>(plugin).Length);
        Assert.StartsWith("Card Atlas's credit card database", plugin.about_text);
        Assert.NotEmpty(Items<PagingItem>(plugin));
        Assert.Null(SamplePlugin.MessageItem);
    }

    [Fact]
    public void StartWithoutCriteriaAsksForThemAndOffersSelect()
    {
        // With no settings file in the fresh folder, the plugin shows two MessageItems and no
        // cards, and the PagingItem comes last.
        SamplePlugin plugin = Start(p => Items<MessageItem>(p).Length == 2);
        Assert.Empty(Items<MainContentItem>(plugin));
        Assert.IsType<PagingItem>(plugin.ContentItems[plugin.ContentItems.Length - 1]);
    }

    [Fact]
    public void FeedThatDoesNotAnswerShowsTheErrorWhoseOpenDownloadsAgain()
    {
        UseDeadFeed();
        SamplePlugin plugin = Start(p => Items<ErrorItem>(p).Length > 0);
        // Nothing listens on port 1, so the download fails, an ErrorItem is shown and the dataset
        // stays empty.
        Assert.Equal(0, SamplePlugin.CardsDataset.c.Rows.Count);

        // The proxy goes back to CardServer before the ErrorItem is opened, so the repeat download
        // succeeds. The wait ends once ErrorOccurred is cleared and one MessageItem is left, and
        // the 13 rows that CardServer serves are then loaded.
        UseCardServer();
        Items<ErrorItem>(plugin)[0].OpenItem();
        Pump(() => !SamplePlugin.ErrorOccurred && Items<MessageItem>(plugin).Length == 1);
        Assert.Equal(13, SamplePlugin.CardsDataset.c.Rows.Count);
    }

    [Fact]
    public void DetailsViewShowsTheServersDetails()
    {
        DetailsView view = Details(Items<MainContentItem>(StartWith("n", "is", "Platinum Zero Visa"))[0]);
        Assert.Equal("Issuer: First Harbor Bank", Find(view, "lblIssuer").Text);
        Assert.Equal("0.00%", Find(view, "lblApr").Text);
        Assert.Equal("$0", Find(view, "lblFee").Text);
        Assert.Equal("Credit rating: Good", Find(view, "lblCreditRating").Text);
        Assert.Equal("Cash Back", Find(view, "lblReward").Text);
        Assert.Equal("1-800-555-0101", Find(view, "lblPhone").Text);
        LinkLabel apply = (LinkLabel)Find(view, "lnkApplicationUrl");
        Assert.Equal("Apply online", apply.Text);
        Assert.EndsWith("action=go&to=www.firstharbor.example/apply/1", (string)apply.Links[0].LinkData);
        Assert.EndsWith("item_id=1", (string)((LinkLabel)Find(view, "lnkInfo")).Links[0].LinkData);

        view.LoadData(1); // loaded again, the view keeps one apply link
        Assert.Single(apply.Links);
    }

    [Fact]
    public void CardWithoutDetailsShowsTheParsingError()
    {
        DetailsView view = Details(Items<MainContentItem>(StartWith("n", "is", "Campus Starter"))[0]);
        Assert.Equal("An error occurred while parsing card info.", Find(view, "lblError").Text);
        Assert.False(Find(view, "pnlMain").Visible);
    }

    [Fact]
    public void OpenItemSendsOnlyWebAddressesToTheBrowser()
    {
        string log = Path.Combine(Path.GetTempPath(), "gdSollaRio2-test-browser-" + Guid.NewGuid() + ".log");
        string browser = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + path);
        Environment.SetEnvironmentVariable("BROWSER_LOG", log);
        try
        {
            MainContentItem[] items = Items<MainContentItem>(StartWith("f", "=", "0"));
            items[1].OpenItem(); // card 5, an ftp address
            items[0].OpenItem(); // card 1, an https address
            // Waits up to ten seconds for the log, then half a second more, so that a line for the
            // ftp card, opened first, would already be in the file when it is read.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!File.Exists(log) && DateTime.Now < end)
                Thread.Sleep(50);
            Thread.Sleep(500);
            Assert.Equal(new[] { "https://www.cardatlas.example/cards/1.shtml" }, File.ReadAllLines(log));
        }
        finally
        {
            // PATH and BROWSER_LOG are restored and the log deleted even when an assertion fails,
            // since later tests share the process environment.
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("BROWSER_LOG", null);
            File.Delete(log);
        }
    }
}
