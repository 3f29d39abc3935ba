/*
 * Holds either one credit card read from a feed row, or the state of the card list: its criteria,
 * sort, found cards and current page. SetProperties fills the card fields from a cards.cRow. It
 * turns the integer codes of t, r and b into QuickNavigation's label arrays. The static tables map
 * QuickNavigation's labels to the feed's one-letter columns and back, and GetDbType gives the type
 * Search compares each column by.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace gdSollaRio2
{
    /// <summary>
    /// Both one card of the list (filled by SetProperties) and the page of the list itself: its
    /// search criteria, sort, the cards found (Elements) and the page shown, five cards a page.
    /// </summary>
    public class Page
    {
        // Labels of QuickNavigation's lists and the feed's fields, in the same order.
        private static string[] names = { "Name", "APR", "Type", "Credit rating", "Fee", "Issuer", "Reward" };
        /// <summary>
        /// Each dbFields[i] is the column of names[i], so both arrays must keep the same order and
        /// length. For example, "Fee" is at index 4, which gives "f".
        /// </summary>
        private static string[] dbFields = { "n", "a", "t", "r", "f", "e", "b" };

        #region Card
        private int id;
        private string name;
        private string issuer;
        private string cardType;
        private string cardRating;
        private string reward;
        private float apr = float.MinValue;
        private float fee = -1;
        private string url;
        private Image image;

        public int Id { get { return id; } }
        public string Name { get { return name; } }
        public string Issuer { get { return issuer; } }
        public string CardType { get { return cardType; } }
        public string CardRating { get { return cardRating; } }
        public string Reward { get { return reward; } }
        /// <summary>float.MinValue when the feed gives no APR.</summary>
        public float Apr { get { return apr; } }
        /// <summary>Negative when the feed gives no fee.</summary>
        public float Fee { get { return fee; } }
        public string Url { get { return url; } }
        public Image Image { get { return image; } }

        public void SetProperties(cards.cRow row)
        {
            // Columns i, t, r and b are cast without an IsNull check, so a row must have them; a
            // DBNull there fails the cast.
            id = (int)row["i"];
            name = row.IsNull("n") ? null : (string)row["n"];
            issuer = row.IsNull("e") ? null : (string)row["e"];
            // Type and rating codes index QuickNavigation's arrays directly, so code 0 is the
            // first label.
            cardType = QuickNavigation.cardTypes[(int)row["t"]];
            cardRating = QuickNavigation.cardRatings[(int)row["r"]];
            // Rewards are one-based in the feed, as QuickNavigation.prepareResults sends them.
            reward = QuickNavigation.cardRewards[(int)row["b"] - 1];
            apr = row.IsNull("a") ? float.MinValue : (float)row["a"];
            fee = row.IsNull("f") ? -1 : (float)row["f"];
            url = row.IsNull("u") ? null : (string)row["u"];
            // SamplePlugin.DownloadImage is called once for each card that has an m value, while
            // the row is read.
            image = row.IsNull("m") ? null : SamplePlugin.DownloadImage((string)row["m"]);
        }
        #endregion

        #region Page of the list
        private ArrayList searchInfos = new ArrayList();
        private string sortField;
        private SortOrder sortOrder = SortOrder.None;
        private ArrayList elements = new ArrayList();
        private int pageIndex;
        private MainContentItem contentItem;
        private long updatedAtTicks;

        public ArrayList SearchInfos
        {
            get { return searchInfos; }
            // A null assignment becomes an empty list, so readers such as PagingItem can use Count
            // without a null check.
            set { searchInfos = (value == null) ? new ArrayList() : value; }
        }

        public string SortField
        {
            get { return sortField; }
            set { sortField = value; }
        }

        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }

        /// <summary>
        /// There is no setter. Callers clear and refill this same list, as PagingItem does before
        /// GetCards.
        /// </summary>
        public ArrayList Elements
        {
            get { return elements; }
        }

        /// <summary>Zero-based page of five elements.</summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        public MainContentItem ContentItem
        {
            get { return contentItem; }
            set { contentItem = value; }
        }

        public long UpdatedAtTicks
        {
            get { return updatedAtTicks; }
            set { updatedAtTicks = value; }
        }
        #endregion

        public static string GetDbField(string name)
        {
            int i = Array.IndexOf(names, name);
            // An unknown label gives null. For example, GetDbField("Reward") gives "b", and
            // GetDbField("Id") gives null, since the id column has no label.
            return (i < 0) ? null : dbFields[i];
        }

        public static string GetName(string dbField)
        {
            int i = Array.IndexOf(dbFields, dbField);
            return (i < 0) ? null : names[i];
        }

        /// <summary>
        /// t, r and b hold integer codes, and a and f hold numbers. Every other field, including an
        /// unknown one, is compared as a string; for example, GetDbType("n") gives String.
        /// </summary>
        public static Search.DataType GetDbType(string dbField)
        {
            switch (dbField)
            {
                case "t":
                case "r":
                case "b":
                    return Search.DataType.Int;
                case "a":
                case "f":
                    return Search.DataType.Float;
                default:
                    return Search.DataType.String;
            }
        }
    }
}
