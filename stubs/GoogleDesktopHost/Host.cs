// Stand-in for the Google Desktop sidebar, the program that loads the gadget; it can't be had
// here. It does the host's part and no more: creates SamplePlugin, gives it a site, loads and saves
// its tile data, lists its content items (drawn by the items themselves), opens an item on a
// click, shows an item's details view, the gadget's property page and its about text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using gdSollaRio2;
using Interop.GoogleDesktopDisplay;

/// <summary>
/// Host first hands the plugin its site and sets the display state to flat, then either loads the
/// saved tile file or calls InitNew, and on closing it saves the tile again when IsDirty returns 0.
/// ItemList builds each item's bitmap on the first paint and after each ContentItemsChanged, giving
/// GetHeight and DrawItem a LowDC. It maps hovers and clicks back to an item by the stored bounds.
/// ComStream gives Load and Save only Read and Write, and every other member throws. Property pages
/// come from the GUIDs that GetPages returns, and each is shown in a dialog sized from its page
/// info.
/// </summary>
public class Host : Form, IGoogleDesktopDisplaySite, IPropertyPageSite
{
    /// <summary>The host's own file of the gadget's tile data.</summary>
    private static readonly string tileFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GoogleDesktopHost.tile");

    private SamplePlugin plugin;
    private ItemList list;

    [STAThread]
    public static void Main()
    {
        Application.Run(new Host());
    }

    public Host()
    {
        Text = "Google Desktop";
        ClientSize = new Size(220, 480);
        MenuStrip menu = new MenuStrip();
        ToolStripMenuItem gadget = new ToolStripMenuItem("Gadget");
        gadget.DropDownItems.Add("Properties…", null, delegate { ShowProperties(); });
        gadget.DropDownItems.Add("About…", null, delegate { MessageBox.Show(plugin.about_text, "About " + plugin.title); });
        gadget.DropDownItems.Add("Exit", null, delegate { Close(); });
        menu.Items.Add(gadget);

        plugin = new SamplePlugin();
        list = new ItemList(plugin);
        list.Dock = DockStyle.Fill;
        Controls.Add(list);
        Controls.Add(menu);
        MainMenuStrip = menu;
        plugin.ContentItemsChanged += delegate { Text = plugin.title ?? Text; };

        ((IObjectWithSite)plugin).SetSite(this);
        plugin.OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState.GoogleDesktopDisplayFlat);
        if (File.Exists(tileFile))
        {
            using (FileStream stream = File.OpenRead(tileFile))
            {
                ((IPersistStreamInit)plugin).Load(new ComStream(stream));
            }
        }
        else
        {
            ((IPersistStreamInit)plugin).InitNew();
        }
        Text = plugin.title ?? Text;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        IPersistStreamInit persist = plugin;
        if (persist.IsDirty() == 0)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(tileFile));
            using (FileStream stream = File.Create(tileFile))
            {
                persist.Save(new ComStream(stream), true);
            }
        }
        base.OnFormClosing(e);
    }

    public GoogleDesktopDisplayTileDisplayState display_state
    {
        get { return GoogleDesktopDisplayTileDisplayState.GoogleDesktopDisplayFlat; }
    }

    /// <summary>Shows the property pages that the gadget names, found by GUID in its assembly.</summary>
    private void ShowProperties()
    {
        CAUUID pages = new CAUUID();
        ((ISpecifyPropertyPages)plugin).GetPages(ref pages);
        IntPtr caUuid = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CAUUID)));
        Marshal.StructureToPtr(pages, caUuid, false);
        int count = Marshal.ReadInt32(caUuid, (int)Marshal.OffsetOf(typeof(CAUUID), "cElems"));
        IntPtr guids = Marshal.ReadIntPtr(caUuid, (int)Marshal.OffsetOf(typeof(CAUUID), "pElems"));
        Marshal.FreeHGlobal(caUuid);
        for (int i = 0; i < count; i++)
        {
            byte[] bytes = new byte[16];
            Marshal.Copy(new IntPtr(guids.ToInt64() + 16 * i), bytes, 0, 16);
            Guid guid = new Guid(bytes);
            Type type = Array.Find(typeof(SamplePlugin).Assembly.GetTypes(), t => t.GUID == guid);
            ShowPropertyPage((IPropertyPage)Activator.CreateInstance(type));
        }
        Marshal.FreeCoTaskMem(guids);
    }

    private void ShowPropertyPage(IPropertyPage page)
    {
        page.SetPageSite(this);
        page.SetObjects(1, new object[] { plugin });
        PROPPAGEINFO info = new PROPPAGEINFO();
        page.GetPageInfo(ref info);

        using (Form dialog = new Form())
        {
            dialog.Text = Marshal.PtrToStringUni(info.szTitle);
            Marshal.FreeCoTaskMem(info.szTitle);
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.ClientSize = new Size(Math.Max(info.size.Width, 180), info.size.Height + 40);
            Panel area = new Panel();
            area.Bounds = new Rectangle(0, 0, info.size.Width, info.size.Height);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(dialog.ClientSize.Width - 170, info.size.Height + 8);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(dialog.ClientSize.Width - 85, info.size.Height + 8);
            dialog.Controls.AddRange(new Control[] { area, ok, cancel });
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
            dialog.Shown += delegate
            {
                Rectangle rect = new Rectangle(Point.Empty, info.size);
                page.Activate(area.Handle, ref rect, true);
                page.Show(1);
            };
            if (dialog.ShowDialog(this) == DialogResult.OK && page.IsPageDirty() == 0)
            {
                page.Apply();
            }
            page.Deactivate();
        }
    }

    #region IPropertyPageSite
    public void OnStatusChange(uint dwFlags)
    {
    }

    public void GetLocaleID(out uint LocaleID)
    {
        LocaleID = (uint)System.Globalization.CultureInfo.CurrentCulture.LCID;
    }

    public void GetPageContainer(out object objs)
    {
        objs = null;
    }

    public uint TranslateAccelerator(ref Message msg)
    {
        return 1;
    }
    #endregion
}

/// <summary>
/// The sidebar's list: each content item's height from GetHeight and its picture from DrawItem,
/// drawn into a bitmap, with its tooltip on hover, a click to open it and "Details" on its menu.
/// </summary>
public class ItemList : Panel
{
    private const GoogleDesktopDisplayTarget target = (GoogleDesktopDisplayTarget)0;
    private SamplePlugin plugin;
    private List<object> items = new List<object>();
    private List<Rectangle> bounds = new List<Rectangle>();
    private List<Bitmap> pictures = new List<Bitmap>();
    private bool changed = true;
    private ToolTip toolTip = new ToolTip();
    private object tipItem;

    public ItemList(SamplePlugin plugin)
    {
        this.plugin = plugin;
        AutoScroll = true;
        BackColor = Color.White;
        DoubleBuffered = true;
        plugin.ContentItemsChanged += delegate { changed = true; Invalidate(); };
    }

    /// <summary>Draws every item again into its own bitmap, stacked at the list's width.</summary>
    private void Arrange()
    {
        changed = false;
        foreach (Bitmap picture in pictures)
            picture.Dispose();
        items.Clear();
        bounds.Clear();
        pictures.Clear();
        int width = ClientSize.Width - 8;
        int y = 4;
        using (Bitmap measure = new Bitmap(1, 1))
        using (Graphics measureGraphics = Graphics.FromImage(measure))
        {
            foreach (object item in plugin.ContentItems)
            {
                // The sidebar shows at most max_content_items of them, the first ones added.
                if (plugin.max_content_items > 0 && items.Count == plugin.max_content_items)
                    break;
                IGoogleDesktopDisplayContentItemHandler handler = (IGoogleDesktopDisplayContentItemHandler)item;
                int height;
                using (LowDC dc = new LowDC(measureGraphics))
                {
                    height = Math.Max(1, handler.GetHeight(target, dc.Value, width));
                }
                Bitmap picture = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.White);
                    using (LowDC dc = new LowDC(g))
                    {
                        tagRECT rect = new tagRECT();
                        rect.right = width;
                        rect.bottom = height;
                        handler.DrawItem(target, dc.Value, ref rect);
                    }
                }
                items.Add(item);
                bounds.Add(new Rectangle(4, y, width, height));
                pictures.Add(picture);
                y += height + 7;
            }
        }
        AutoScrollMinSize = new Size(0, y);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        if (changed)
            Arrange();
        e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
        for (int i = 0; i < pictures.Count; i++)
        {
            e.Graphics.DrawImage(pictures[i], bounds[i].Location);
            e.Graphics.DrawLine(Pens.LightGray, 2, bounds[i].Bottom + 3, ClientSize.Width - 2, bounds[i].Bottom + 3);
        }
    }

    private int IndexAt(Point location)
    {
        location.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
        return bounds.FindIndex(b => b.Contains(location));
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        int i = IndexAt(e.Location);
        object item = (i < 0) ? null : items[i];
        if (item != tipItem)
        {
            tipItem = item;
            GoogleDesktopDisplayContentItemHelperClass helper = item as GoogleDesktopDisplayContentItemHelperClass;
            if (helper == null || string.IsNullOrEmpty(helper.tooltip))
                toolTip.Hide(this);
            else
                toolTip.Show(helper.tooltip, this, e.X + 12, e.Y + 18);
        }
        base.OnMouseMove(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        tipItem = null;
        toolTip.Hide(this);
        base.OnMouseLeave(e);
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);
        int i = IndexAt(e.Location);
        if (i < 0)
            return;
        IGoogleDesktopDisplayContentItemHandler handler = (IGoogleDesktopDisplayContentItemHandler)items[i];
        int position = Array.IndexOf(plugin.ContentItems, items[i]);
        if (e.Button == MouseButtons.Left && position >= 0
            && (plugin.GetDisplayOptions(position) & GoogleDesktopContentItemDisplayOptions.GoogleDesktopContentItemOpenOnClick) != 0)
        {
            handler.OpenItem();
        }
        else if (e.Button == MouseButtons.Right)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Details", null, delegate { ShowDetails(handler); });
            menu.Show(this, e.Location);
        }
    }

    private void ShowDetails(IGoogleDesktopDisplayContentItemHandler handler)
    {
        string title;
        GoogleDesktopDisplayDetailsViewFlags flags;
        object details;
        if (handler.OnDetailsView(out title, out flags, out details) || !(details is Control))
            return;

        Form window = new Form();
        window.Text = title;
        Control control = (Control)details;
        window.ClientSize = new Size(control.Width, control.Height + 30);
        control.Dock = DockStyle.Fill;
        window.Controls.Add(control);
        if ((flags & GoogleDesktopDisplayDetailsViewFlags.GDDISPLAY_DETAILS_VIEW_FLAG_OPEN_ITEM) != 0)
        {
            Button open = new Button();
            open.Text = "Open";
            open.Dock = DockStyle.Bottom;
            open.Click += delegate { handler.ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags.GDDISPLAY_DETAILS_VIEW_FLAG_OPEN_ITEM); };
            window.Controls.Add(open);
        }
        window.Show(FindForm());
    }
}

/// <summary>
/// A DC that fits the int the items take. libgdiplus reads only the start of the graphics object
/// that GetHdc returns, and under 64-bit Mono its address does not fit an int: a copy of its first
/// 1 KiB, in memory mapped below 2 GiB, serves as the DC.
/// </summary>
public class LowDC : IDisposable
{
    private const int size = 1024;
    private Graphics graphics;
    private IntPtr hdc;
    private IntPtr copy;

    [DllImport("libc")]
    private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    [DllImport("libc")]
    private static extern int munmap(IntPtr addr, UIntPtr length);

    public LowDC(Graphics graphics)
    {
        this.graphics = graphics;
        hdc = graphics.GetHdc();
        // PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, at a hint below 2 GiB.
        for (long hint = 0x10000000; hint < 0x70000000; hint += 0x01000000)
        {
            copy = mmap(new IntPtr(hint), new UIntPtr(4096), 3, 0x22, -1, IntPtr.Zero);
            if (copy.ToInt64() > 0 && copy.ToInt64() < int.MaxValue - 4096)
                break;
            munmap(copy, new UIntPtr(4096));
            copy = IntPtr.Zero;
        }
        byte[] bytes = new byte[size];
        Marshal.Copy(hdc, bytes, 0, size);
        Marshal.Copy(bytes, 0, copy, size);
    }

    public int Value
    {
        get { return copy.ToInt32(); }
    }

    public void Dispose()
    {
        munmap(copy, new UIntPtr(4096));
        graphics.ReleaseHdc(hdc);
    }
}

/// <summary>The stream of the tile data, as the IStream that Load and Save take.</summary>
public class ComStream : UCOMIStream
{
    private Stream stream;

    public ComStream(Stream stream)
    {
        this.stream = stream;
    }

    public void Read(byte[] pv, int cb, IntPtr pcbRead)
    {
        int read = stream.Read(pv, 0, cb);
        if (pcbRead != IntPtr.Zero)
            Marshal.WriteInt32(pcbRead, read);
    }

    public void Write(byte[] pv, int cb, IntPtr pcbWritten)
    {
        stream.Write(pv, 0, cb);
        if (pcbWritten != IntPtr.Zero)
            Marshal.WriteInt32(pcbWritten, cb);
    }

    public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
    public void SetSize(long libNewSize) { throw new NotSupportedException(); }
    public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
    public void Commit(int grfCommitFlags) { throw new NotSupportedException(); }
    public void Revert() { throw new NotSupportedException(); }
    public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
    public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
    public void Stat(out STATSTG pstatstg, int grfStatFlag) { throw new NotSupportedException(); }
    public void Clone(out UCOMIStream ppstm) { throw new NotSupportedException(); }
}
