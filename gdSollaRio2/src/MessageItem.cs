/*
 * Shows one fixed text message as a display content item. The text is drawn and measured with the
 * same 8-point Tahoma font on the device context the display passes in, so the height reported
 * matches the wrapped text that is drawn. Opening the item does nothing, removal returns false,
 * and three of the handler methods throw.
 */
using Interop.GoogleDesktopDisplay;

namespace gdSollaRio2
{
    public class MessageItem : GoogleDesktopDisplayContentItemHelperClass,
        IGoogleDesktopDisplayContentItemHandler
    {
		private string message;
		private System.Drawing.Font font = new System.Drawing.Font ("Tahoma", 8);
		private System.Drawing.Brush brush = System.Drawing.Brushes.Black;

        public MessageItem(string message)
        {
			this.message = message;
        }


        public void OpenItem()
        {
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
				// tagRECT holds edges rather than a size, so width and height are the edge
				// differences; for example, left 10 and right 110 give a width of 100.
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle (bounds.left, bounds.top, bounds.right - bounds.left, bounds.bottom - bounds.top);

				gr.DrawString(message, font, brush, rect);
				gr.Dispose();
			}
        }

        public int GetHeight(GoogleDesktopDisplayTarget displayTarget, int dc, int width)
        {
			using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHdc ( (System.IntPtr)dc)){
				// MeasureString wraps the text at the given width, so the height grows with the
				// number of lines. The cast truncates the fractional part.
				return (int) gr.MeasureString (message, font, width).Height;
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
            throw new System.Exception("The method or operation is not implemented.");
        }
		#endregion
    }
}
