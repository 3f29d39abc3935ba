/*
 * Shows a message as a display content item, either a plain notice or a real error. A real error
 * adds a reset prompt and a tooltip, and opening the item or its details view calls
 * SamplePlugin.ResetEverything. GetHeight and DrawItem use the same font and wrap width, so the
 * height the host reserves fits the text that is drawn.
 */
using System;
using Interop.GoogleDesktopDisplay;
using System.Drawing;
using System.Drawing.Text;

namespace gdSollaRio2
{
    public class ErrorItem : GoogleDesktopDisplayContentItemHelperClass,
                             IGoogleDesktopDisplayContentItemHandler
    {
        private Font font = new Font("Tahoma", 8);
        private Brush brush = Brushes.Black;

        private string message;
        private bool isRealError;

        /// <summary>
        /// For a real error the text gets a heading line and a reset prompt joined by CRLF, and the
        /// inherited tooltip field is set. Otherwise the message is shown as given and no tooltip
        /// is set.
        /// </summary>
        public ErrorItem(string message, bool isRealError)
        {
            this.isRealError = isRealError;
            if (isRealError)
            {
                this.message = "An error occurred: \r\n" +
                    message + "\r\n" +
                    "Click here to reset this gadget.";
                this.tooltip = "Click here to reset this gadget.";
            }
            else
            {
                this.message = message;
            }
        }

        public void OpenItem()
        {
            if (isRealError)
            {
                SamplePlugin.ResetEverything();
            }
        }

        /// <summary>
        /// Resets in the same way as OpenItem for a real error. It then hands back an empty helper
        /// control with no title and no flags, and returns true.
        /// </summary>
        public bool OnDetailsView(out string title, out GoogleDesktopDisplayDetailsViewFlags flags, out object detailsControl)
        {
            if (isRealError)
            {
                SamplePlugin.ResetEverything();
            }

            detailsControl = new GoogleDesktopDisplayDetailsViewHelperClass();
            flags = 0;
            title = "";
            return true;
        }

        /// <summary>
        /// Wraps the text inside the item's bounds. Width is right minus left and height is bottom
        /// minus top, so left 10 and right 210 give a box 200 px wide. The Graphics wraps the
        /// host's device context and is disposed once drawing ends.
        /// </summary>
        public void DrawItem(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds)
        {
            Graphics graphics = Graphics.FromHdc((IntPtr)dc);
            //-------------------------------------//
            //  Set graphics quality               //
            //-------------------------------------//
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            Rectangle rect = new Rectangle(bounds.left, bounds.top,
                bounds.right - bounds.left, bounds.bottom - bounds.top);

            graphics.DrawString(message, font, brush, rect);

            graphics.Dispose();
        }

        /// <summary>
        /// Measures the wrapped text at the given width with the font DrawItem uses, so the row is
        /// tall enough. The float height is truncated to an int.
        /// </summary>
        public int GetHeight(GoogleDesktopDisplayTarget displayTarget, int dc, int width)
        {
            int height;
            using (Graphics graphics = Graphics.FromHdc((IntPtr)dc))
            {
                height = (int)graphics.MeasureString(message, font, width).Height;
            }
            return height;
        }

        public void ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags flags)
        {
        }

        public void ToggleItemPinnedState()
        {
        }

        public bool OnRemoveItem()
        {
            return false;
        }

        /// <summary>
        /// A tooltip is requested only for real errors, which matches the tooltip being set only in
        /// that branch of the constructor.
        /// </summary>
        public void GetIsTooltipRequired(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds, out bool isRequired)
        {
            isRequired = isRealError;
        }
    }
}
