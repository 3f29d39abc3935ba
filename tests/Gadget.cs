using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using gdSollaRio2;
using Xunit;

// The plugin keeps static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the plugin as the host does, with CardServer on a loopback port as the feed, and keeps
/// the saved criteria in a folder of its own that does not exist yet, as a new user's
/// application-data folder, and that is deleted afterwards.
/// </summary>
public class Gadget : IDisposable
{
    private static CardServer server;
    private static int port;
    protected static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cards.xml");
    private readonly string folder = Path.Combine(Path.GetTempPath(), "gdSollaRio2-test-" + Guid.NewGuid());

    public Gadget()
    {
        Settings.FileSettings = Path.Combine(folder, "gdSollaRio2.settings");
        UseCardServer();
    }

    protected static void UseCardServer()
    {
        if (server == null)
        {
            server = new CardServer(DataFile);
            port = server.Start(0);
        }
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
    }

    public void Dispose()
    {
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    /// <summary>A feed that does not answer: nothing listens on port 1.</summary>
    protected static void UseDeadFeed()
    {
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 1);
    }

    protected static void SaveCriteria(params Search.SearchInfo[] criteria)
    {
        SamplePlugin.CurrentPage = new Page();
        SamplePlugin.CurrentPage.SearchInfos = new ArrayList(criteria);
        SamplePlugin.SaveCurrentCategory();
    }

    /// <summary>Creates the plugin and runs its timers until the list shows what is awaited.</summary>
    protected static SamplePlugin Start(Func<SamplePlugin, bool> shown)
    {
        SamplePlugin plugin = new SamplePlugin();
        Pump(() => shown(plugin));
        return plugin;
    }

    /// <summary>Starts with one saved criterion (no field: every card) and waits for the cards.</summary>
    protected static SamplePlugin StartWith(string field, string operation, string key)
    {
        SaveCriteria(new Search.SearchInfo(key, field, Page.GetDbType(field), operation, SortOrder.None));
        return Start(p => Items<MainContentItem>(p).Length > 0);
    }

    protected static void LoadFeed()
    {
        SamplePlugin.CardsDataset = new cards();
        SamplePlugin.CardsDataset.ReadXml(DataFile);
    }

    protected static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(done(), "timed out");
    }

    protected static T[] Items<T>(SamplePlugin plugin)
    {
        return Array.ConvertAll(Array.FindAll(plugin.ContentItems, item => item is T), item => (T)item);
    }

    /// <summary>Acts on the next modal dialog of type T from a timer, since the caller waits in it.</summary>
    protected static void WhenDialogOpens<T>(Action<T> act) where T : Form
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is T && form.Visible)
                {
                    timer.Stop();
                    act((T)form);
                    return;
                }
            }
        };
        timer.Start();
    }

    protected static Control Find(Control parent, string name)
    {
        return parent.Controls.Find(name, true)[0];
    }
}
