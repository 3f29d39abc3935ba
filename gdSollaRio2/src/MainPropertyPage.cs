/*
 * Lets the host edit the plugin's MaxNumberOfItems through the OLE property-page interface. The
 * host hands over a site with SetPageSite and the plugin with SetObjects, then calls Activate,
 * which creates the control as a child of the host's window. Changing the NumericUpDown marks the
 * page dirty and tells the site. IsPageDirty reports that flag, and Apply writes the value back to
 * the plugin and clears it. Deactivate disposes the control.
 */
namespace gdSollaRio2
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The gadget's property page (SamplePlugin.GetPages): the number of items shown.
	/// </summary>
	[ComVisible(true), GuidAttribute("3C6E2B5A-8F1D-4E27-9A40-6D2F1B7C5E93")]
	public class MainPropertyPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		private const uint S_OK = 0;
		private const uint S_FALSE = 1;
		private const uint PROPPAGESTATUS_DIRTY = 1;

		private SamplePlugin plugin;
		private IPropertyPageSite pageSite;
		private bool isDirty;
		private IntPtr parentWindow = IntPtr.Zero;
		private System.Windows.Forms.Label lblItems;
		private System.Windows.Forms.NumericUpDown numItems;

		public MainPropertyPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblItems = new System.Windows.Forms.Label();
			this.numItems = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numItems)).BeginInit();
			this.SuspendLayout();
			// 
			// lblItems
			// 
			this.lblItems.AutoSize = true;
			this.lblItems.Location = new System.Drawing.Point(8, 12);
			this.lblItems.Name = "lblItems";
			this.lblItems.Text = "Number of items shown:";
			// 
			// numItems
			// 
			this.numItems.Location = new System.Drawing.Point(150, 10);
			this.numItems.Minimum = 1;
			this.numItems.Maximum = 50;
			this.numItems.Name = "numItems";
			this.numItems.Size = new System.Drawing.Size(50, 20);
			this.numItems.ValueChanged += new System.EventHandler(this.numItems_ValueChanged);
			// 
			// MainPropertyPage
			// 
			this.Controls.Add(this.lblItems);
			this.Controls.Add(this.numItems);
			this.Name = "MainPropertyPage";
			this.Size = new System.Drawing.Size(220, 60);
			((System.ComponentModel.ISupportInitialize)(this.numItems)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void numItems_ValueChanged(object sender, EventArgs e)
		{
			isDirty = true;
			if (pageSite != null)
			{
				pageSite.OnStatusChange(PROPPAGESTATUS_DIRTY);
			}
		}

		/// <summary>
		/// Activate makes the page a child of the host's window.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// CreateParams is read when the window handle is made, so Activate must store
				// parentWindow before calling CreateControl; a handle made earlier would have no
				// host parent.
				if (parentWindow != IntPtr.Zero)
				{
					cp.Parent = parentWindow;
				}
				return cp;
			}
		}

		#region IPropertyPage Members
		public void SetPageSite(IPropertyPageSite site)
		{
			pageSite = site;
		}

		public void Activate(IntPtr wndParent, ref Rectangle rect, bool modal)
		{
			parentWindow = wndParent;
			this.Bounds = rect;
			this.CreateControl();
		}

		public void Deactivate()
		{
			this.Dispose();
		}

		public void GetPageInfo(ref PROPPAGEINFO info)
		{
			info.cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
			// The title is allocated on the COM task heap, as PROPPAGEINFO strings are, so the
			// caller can free it.
			info.szTitle = Marshal.StringToCoTaskMemUni("Credit Card Tool");
			info.size = this.Size;
			info.szDocString = IntPtr.Zero;
			info.szHelpFile = IntPtr.Zero;
			info.dwHelpContext = 0;
		}

		public void SetObjects(uint count, object[] objs)
		{
			plugin = (count > 0) ? objs[0] as SamplePlugin : null;
			if (plugin != null)
			{
				// NumericUpDown throws for values outside its Minimum and Maximum, so a
				// MaxNumberOfItems outside 1 to 50 fails here.
				numItems.Value = plugin.MaxNumberOfItems;
			}
			// Setting numItems.Value above raises ValueChanged, which sets isDirty; clearing it
			// here keeps the loaded value from counting as an edit.
			isDirty = false;
		}

		void IPropertyPage.Show(uint cmdShow)
		{
			// SW_HIDE is 0; any other command shows the page.
			this.Visible = (cmdShow != 0);
		}

		void IPropertyPage.Move(ref Rectangle rect)
		{
			this.Bounds = rect;
		}

		public uint IsPageDirty()
		{
			// Follows COM's convention: S_OK (0) means there are unsaved edits, S_FALSE (1) means
			// none.
			return isDirty ? S_OK : S_FALSE;
		}

		public void Apply()
		{
			plugin.MaxNumberOfItems = (int)numItems.Value;
			isDirty = false;
		}

		public void Help(ref string helpDir)
		{
		}

		public uint TranslateAccelerator(ref Message msg)
		{
			// S_FALSE tells the site the page did not handle the keystroke.
			return S_FALSE;
		}
		#endregion
	}
}
