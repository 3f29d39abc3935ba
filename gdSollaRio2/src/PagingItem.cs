/*
 * A content item drawn as the word "Select". Opening it shows QuickNavigation, preset from the
 * shared static SamplePlugin.CurrentPage. The dialog's ApplyChanges replaces the criteria and
 * sort, searches again from page 0, saves the category and refreshes the plugin's items.
 * PageChanged only moves the page index before the same refresh. The list state therefore lives in
 * CurrentPage, not in this item.
 */
using System.Collections;
using Interop.GoogleDesktopDisplay;

namespace gdSollaRio2
{
    /// <summary>
    /// The "Select" item: opens Quick Navigation to choose the filter, the sort and the page of the
    /// card list.
    /// </summary>
    public class PagingItem : GoogleDesktopDisplayContentItemHelperClass,
        IGoogleDesktopDisplayContentItemHandler
    {
		private const string text = "Select";
		private SamplePlugin mainPlugin;
		private System.Drawing.Font font = new System.Drawing.Font ("Tahoma", 8);
		private System.Drawing.Brush brush = System.Drawing.Brushes.Black;

        public PagingItem(SamplePlugin mainPlugin)
        {
			this.mainPlugin = mainPlugin;
        }

        public void OpenItem()
        {
			Page page = SamplePlugin.CurrentPage;
			using (QuickNavigation dlg = new QuickNavigation()){
				dlg.SortField = page.SortField;
				dlg.SortOrder = page.SortOrder;
				// Only the first saved criterion is handed back to the dialog.
				if (page.SearchInfos.Count > 0){
					// The filter lists are filled by the dialog's own Load handler, which runs first.
					dlg.Load += delegate { dlg.PreloadSearchInfo((Search.SearchInfo)page.SearchInfos[0]); };
				}
				// The last zero-based page of five cards, by the rule of QuickNavigation.btnApply_Click.
				int maxPages = page.Elements.Count / 5;
				// Examples: 12 cards give 12 / 5 = 2, and 10 >= 12 is false, so pages 0 to 2 hold
				// 5, 5 and 2 cards. 10 cards give 2, and 10 >= 10 is true, so the last page is 1.
				// No cards keep 0.
				if (maxPages * 5 >= page.Elements.Count && maxPages > 0)
					maxPages -= 1;
				dlg.MaxPages = maxPages;
				dlg.CurrentPage = page.PageIndex;

				dlg.ApplyChanges += new System.EventHandler(dlg_ApplyChanges);
				dlg.PageChanged += new QuickNavigation.PageChangedEventHandler(dlg_PageChanged);
				// ShowDialog is modal, so both handlers run while the dialog is open, before the
				// using block disposes it.
				dlg.ShowDialog();
			}
		}

		private void dlg_ApplyChanges(object sender, System.EventArgs e)
		{
			QuickNavigation dlg = (QuickNavigation)sender;
			Page page = SamplePlugin.CurrentPage;
			// new ArrayList copies the dialog's criteria, so the page keeps them after the dialog
			// is disposed.
			page.SearchInfos = new ArrayList(dlg.SearchInfos);
			page.SortField = dlg.SortField;
			page.SortOrder = dlg.SortOrder;
			// The old results and page index belong to the old criteria. Both are reset before
			// GetCards fills the list for the new ones.
			page.Elements.Clear();
			page.PageIndex = 0;
			SamplePlugin.GetCards(page);
			SamplePlugin.SaveCurrentCategory();
			mainPlugin.ClearAndAddFreshItems();
		}

		private void dlg_PageChanged(object sender, int newPage)
		{
			SamplePlugin.CurrentPage.PageIndex = newPage;
			mainPlugin.ClearAndAddFreshItems();
		}

        public bool OnDetailsView(out string title, out GoogleDesktopDisplayDetailsViewFlags flags, out object detailsControl)
        {
            detailsControl = new GoogleDesktopDisplayDetailsViewHelperClass();
            flags = GoogleDesktopDisplayDetailsViewFlags.DisplayPluginDetailsViewNone;
			title = "";
            return true;
        }

        public void DrawItem(GoogleDesktopDisplayTarget target, int dc, ref Interop.GoogleDesktopDisplay.tagRECT bounds)
        {
			using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHdc ((System.IntPtr)dc)){
				gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				// tagRECT gives edges, and Rectangle takes a position and size. For example, left
				// 10 and right 110 give a width of 100.
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle (bounds.left, bounds.top, bounds.right - bounds.left, bounds.bottom - bounds.top);

				gr.DrawString(text, font, brush, rect);
			}
        }

        public int GetHeight(GoogleDesktopDisplayTarget displayTarget, int dc, int width)
        {
			using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHdc ( (System.IntPtr)dc)){
				// Returns the height of "Select" wrapped to the given width, truncated to whole
				// pixels.
				return (int) gr.MeasureString (text, font, width).Height;
			}
        }

		#region IGoogleDesktopDisplayContentItemHandler Members

        public void ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags flags)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void ToggleItemPinnedState()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public bool OnRemoveItem()
        {
            return false;
        }

        public void GetIsTooltipRequired(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds, out bool isRequired)
        {
            isRequired = false;
        }
		#endregion
    }
}
