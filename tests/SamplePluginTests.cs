/*
 * Drives the plugin through its sorting, drawing, persistence and feed-refresh paths, using
 * helpers inherited from Gadget to load the feed and start the plugin. Shared static state on
 * SamplePlugin, such as CurrentPage, CurrentIndex and MessageItem, is set directly before the code
 * under test runs and is read back afterwards. The refresh test reaches the private update timer
 * by reflection and fires its tick synchronously instead of waiting for it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using gdSollaRio2;
using Interop.GoogleDesktopDisplay;
using Xunit;

public class SamplePluginTests : Gadget
{
    [Fact]
    public void AscendingSortListsTheLowestFirst()
    {
        LoadFeed();
        Page page = new Page();
        SamplePlugin.CurrentPage = page;
        // An empty key with no field matches every card, so the whole feed is sorted.
        page.SearchInfos.Add(new Search.SearchInfo("", null, Search.DataType.String, null, SortOrder.None));
        page.SortField = "f";
        page.SortOrder = SortOrder.Ascending;
        SamplePlugin.GetCards(page);

        float[] fees = page.Elements.Cast<Page>().Select(card => card.Fee).ToArray();
        // Card 3 stores its missing fee as a negative number, so it sorts first, while the highest
        // fee, 450, sorts last.
        Assert.Equal(fees.OrderBy(fee => fee), fees);
        Assert.Equal(450f, fees.Last());
    }

    [Fact]
    public void HeightMatchesWhatIsDrawnAt125Pixels()
    {
        // At 125 pixels "Issuer: Valley Credit Union" takes two lines, "By Valley Credit Union" one.
        MainContentItem item = Items<MainContentItem>(StartWith("n", "is", "Credit Union Classic"))[0];
        using (Bitmap bitmap = new Bitmap(125, 200))
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.Clear(Color.White);
            int height;
            tagRECT bounds = new tagRECT();
            bounds.right = 125;
            bounds.bottom = 200;
            using (LowDC dc = new LowDC(g))
            {
                height = item.GetHeight(0, dc.Value, 125);
                item.DrawItem(0, dc.Value, ref bounds);
            }
            // Any pixel with a red value below 200 counts as ink, so lowest ends up as the last
            // row that holds some.
            int lowest = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).R < 200)
                        lowest = y;
            // The last inked row must lie inside the reported height and within 13 rows of its
            // end. For example, with a height of 60 it must fall between 47 and 59, so the drawing
            // neither overflows nor leaves a large blank tail.
            Assert.InRange(lowest, height - 13, height - 1);
        }
    }

    [Fact]
    public void IsDirtyAnswersSOkUntilSaved()
    {
        SamplePlugin plugin = Start(p => Items<MessageItem>(p).Length == 2);
        IPersistStreamInit persist = plugin;
        // IsDirty follows COM: 1 is S_FALSE, meaning clean, and 0 is S_OK, meaning dirty. Changing
        // a setting makes it dirty, and Save with clearing set to true makes it clean again.
        Assert.Equal(1u, persist.IsDirty());
        plugin.MaxNumberOfItems = 4;
        Assert.Equal(0u, persist.IsDirty());
        persist.Save(new ComStream(new MemoryStream()), true);
        Assert.Equal(1u, persist.IsDirty());
    }

    [Fact]
    public void FeedRefreshAfterTwelveHoursShowsTheSamePageAgain()
    {
        SamplePlugin plugin = StartWith(null, null, "");
        SamplePlugin.CurrentPage.PageIndex = 1;
        SamplePlugin.CurrentIndex = 5;
        plugin.ClearAndAddFreshItems();
        // Backdating the page by 13 hours puts it past the 12-hour limit, so the next tick reloads
        // the feed.
        SamplePlugin.CurrentPage.UpdatedAtTicks = DateTime.Now.AddHours(-13).Ticks;

        Timer timer = (Timer)typeof(SamplePlugin).GetField("timerUpdateFeed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
        Assert.True(timer.Enabled);
        // OnTick is protected, so invoking it by reflection raises Tick at once on this thread.
        typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timer, new object[] { EventArgs.Empty });

        Assert.Equal(13, SamplePlugin.CurrentPage.Elements.Count);
        MainContentItem[] shown = Items<MainContentItem>(plugin);
        Assert.Equal(5, shown.Length);
        // After the reload the view resumes at the element that CurrentIndex pointed to, not at
        // the start.
        Assert.Same(((Page)SamplePlugin.CurrentPage.Elements[5]).ContentItem, shown[0]);
        Assert.Null(SamplePlugin.MessageItem);
    }
}
