/*
 * Draws one credit-card entry in a Google Desktop display panel and answers the host's item
 * callbacks. The card is a Page set through CategoryDisplayed, which must happen before any
 * height, drawing or details request, since all of them read it unchecked. GetHeight and DrawItem
 * lay out the same lines with the same strings, the same 130-pixel small-mode test and the same
 * image-width reduction, so the reported height matches what is painted. Opening the card,
 * directly or from the details view, launches its web page only for absolute http or https URLs.
 */
using System;
using Interop.GoogleDesktopDisplay;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

namespace gdSollaRio2
{
    public class MainContentItem : GoogleDesktopDisplayContentItemHelperClass,
        IGoogleDesktopDisplayContentItemHandler
    {
        private SamplePlugin mainPlugin;
        private Page cat;
        private Brush brush1 = Brushes.Black;
        private Brush brush2 = new SolidBrush(Color.FromArgb(0x66, 0x66, 0x66));
        private Brush brush3 = new SolidBrush(Color.FromArgb(0x22, 0x44, 0x99));
        /// <summary>
        /// Box the card image is scaled into; its width is also taken off the text area whenever an
        /// image is present.
        /// </summary>
        private Size imageSize = new Size(43, 28);
        private Font font = new Font("Tahoma", 8.0f);

        public MainContentItem(SamplePlugin mainPlugin)
        {
            this.mainPlugin = mainPlugin;
        }

        public Page CategoryDisplayed
        {
            set
            {
                this.cat = value;
                // With a name, the tooltip puts name and card type on their own line, such as
                // "Gold (Visa)", before the fixed prompt; with a null name only the prompt
                // remains.
                this.tooltip = ((value.Name == null) ? "" : value.Name + " (" + value.CardType + ")" + Environment.NewLine)
                    + "Click here to view the available details for this Card";
            }
        }

        public void OpenItem()
        {
            // opens the card's web page
            Uri uri;
            // A null, relative or non-web URL, such as file: or mailto:, fails this test, so the
            // click does nothing.
            if (cat.Url != null
                && Uri.TryCreate(cat.Url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                try
                {
                    Process.Start(uri.AbsoluteUri);
                }
                catch (Win32Exception)
                {
                    // Starting a URL relies on the shell's handler for its scheme; when that fails
                    // with a Win32Exception, the address is passed to iexplore by name instead.
                    System.Diagnostics.Process.Start("iexplore", uri.AbsoluteUri);
                }
            }
        }

        public bool OnDetailsView(
            out string title,
            out GoogleDesktopDisplayDetailsViewFlags flags,
            out object detailsControl)
        {
            // The details control loads its own data by card Id; the OPEN_ITEM flag returned here
            // is the one ProcessDetailsViewFeedback acts on.
            DetailsView details = new DetailsView();
            details.LoadData(cat.Id);
            detailsControl = details;
            title = cat.Name;
            flags = GoogleDesktopDisplayDetailsViewFlags.GDDISPLAY_DETAILS_VIEW_FLAG_OPEN_ITEM;
            return false;
        }

        public void ProcessDetailsViewFeedback(
            GoogleDesktopDisplayDetailsViewFlags flags)
        {
            // This is the only action that we perform from the details view.
            if ((flags & GoogleDesktopDisplayDetailsViewFlags.GDDISPLAY_DETAILS_VIEW_FLAG_OPEN_ITEM) != 0)
            {
                // Any flag set containing OPEN_ITEM opens the page, even when combined with other
                // flags; a set without it throws.
                OpenItem();
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public void DrawItem(
            GoogleDesktopDisplayTarget target,
            int dc,
            ref tagRECT bounds)
        {
            // Wraps the host's device context; only this Graphics is disposed at the end, and the
            // DC stays the host's.
            Graphics g = Graphics.FromHdc((IntPtr)dc);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            Rectangle bRect = new Rectangle(bounds.left,
                bounds.top,
                bounds.right - bounds.left,
                bounds.bottom - bounds.top);
	        // Panels under 130 pixels use shorter labels; this is judged on the full width, before
	        // the image is subtracted, exactly as GetHeight judges its width argument.
	        bool bSmallMode = (bounds.right - bounds.left < 130);

            // Name
            SizeF size = g.MeasureString(cat.Name, font);
            // A name wider than the area is clipped to one line's height instead of wrapping,
            // while a name that fits is laid out in the whole rectangle.
            if (size.Width > bRect.Width)
            {
                g.DrawString(cat.Name, font, brush1, new RectangleF(bRect.Left,
                    bRect.Top,
                    bRect.Width,
                    size.Height));
            }
            else
            {
                g.DrawString(cat.Name, font, brush1, bRect);
            }
            // Following lines start below the name by its unwrapped height, truncated to whole
            // pixels.
            int yOffset = (int)(bRect.Top + size.Height);

            // Image
            if (cat.Image != null)
            {
                // The image is scaled into the 43x28 box at the right edge, just under the name,
                // and the text width then shrinks by 43 so later lines wrap short of it; 200-pixel
                // bounds leave 157 for text.
                g.DrawImage(cat.Image,
                    new Rectangle(bRect.Right - imageSize.Width, yOffset, imageSize.Width, imageSize.Height),
                    new Rectangle(0, 0, cat.Image.Width, cat.Image.Height),
                    GraphicsUnit.Pixel);
                bRect.Width -= imageSize.Width;
            }

            // Issuer
            if (cat.Issuer != null)
            {
                // Issuer, APR and fee each wrap within the narrowed width and push yOffset down by
                // their own wrapped height.
                if (bSmallMode)
                {
                    string s = "By " + cat.Issuer;
                    g.DrawString(s, font, brush2, new Rectangle(bRect.Left,
                        yOffset,
                        bRect.Width,
                        bRect.Height));
                    yOffset += (int)(g.MeasureString(s, font, bRect.Width).Height);
                }
                else
                {
                    string s = "Issuer: " + cat.Issuer;
                    g.DrawString(s, font, brush2, new Rectangle(bRect.Left,
                        yOffset,
                        bRect.Width,
                        bRect.Height));
                    yOffset += (int)(g.MeasureString(s, font, bRect.Width).Height);
                }
            }

            // APR
            if (cat.Apr != float.MinValue)
            {
                // float.MinValue marks a card without an APR; a value of 17.9 prints as "APR:
                // 17.90%".
                string s = "APR: " + cat.Apr.ToString("0.00") + "%";
                g.DrawString(s, font, brush2, new Rectangle(bRect.Left,
                    yOffset,
                    bRect.Width,
                    bRect.Height));
                yOffset += (int)(g.MeasureString(s, font, bRect.Width).Height);
            }

            // Fee
            if (cat.Fee >= 0)
            {
                if (bSmallMode)
                {
                    // Any negative fee means no fee is known, while zero still prints, as "Fee:
                    // $0.00" in small mode.
                    string s = "Fee: $" + cat.Fee.ToString("0.00");
                    g.DrawString(s, font, brush2, new Rectangle(bRect.Left,
                        yOffset,
                        bRect.Width,
                        bRect.Height));
                    yOffset += (int)(g.MeasureString(s, font, bRect.Width).Height);
                }
                else
                {
                    string s = "Annual fee: $" + cat.Fee.ToString("0.00");
                    g.DrawString(s, font, brush2, new Rectangle(bRect.Left,
                        yOffset,
                        bRect.Width,
                        bRect.Height));
                    yOffset += (int)(g.MeasureString(s, font, bRect.Width).Height);
                }
            }

            g.Dispose();
        }

        public int GetHeight(
            GoogleDesktopDisplayTarget displayTarget,
            int dc,
            int width)
        {
	        bool bSmallMode = (width < 130);

            Graphics g = Graphics.FromHdc((IntPtr)dc);
            float height = 0;
            // The name is measured without a width limit, as DrawItem does, so it counts as one
            // line.
            height += g.MeasureString(cat.Name, font).Height;

            if (cat.Image != null)
            {
                // Same narrowing as DrawItem; small mode was already fixed from the full width.
                width -= imageSize.Width;
            }

            if (cat.Issuer != null)
            {
                string s = string.Empty;
                if (bSmallMode)
                {
                    s = "By " + cat.Issuer;
                }
                else
                {
                    s = "Issuer: " + cat.Issuer;
                }
                // Each text block adds its height truncated to an int, the same pixel steps
                // DrawItem moves yOffset by.
                height += (int)(g.MeasureString(s, font, width).Height);
            }

            // APR
            if (cat.Apr != float.MinValue)
            {
                string s = "APR: " + cat.Apr.ToString("0.00") + "%";
                height += (int)(g.MeasureString(s, font, width).Height);
            }

            // Fee
            if (cat.Fee >= 0)
            {
                string s = string.Empty;
                if (bSmallMode)
                {
                    s = "Fee: $" + cat.Fee.ToString("0.00");
                }
                else
                {
                    s = "Annual fee: $" + cat.Fee.ToString("0.00");
                }
                height += (int)(g.MeasureString(s, font, width).Height);
            }

            g.Dispose();
            return (int)height;
        }

        public void ToggleItemPinnedState()
        {
            // This item does not support pinning.
            throw new NotImplementedException();
        }

        public bool OnRemoveItem()
        {
            return false;
        }

        public void GetIsTooltipRequired(
            GoogleDesktopDisplayTarget target,
            int dc,
            ref tagRECT bounds,
            out bool isRequired)
        {
            // Every tooltip query from the host gets a NotImplementedException.
            throw new NotImplementedException();
        }
    }
}
