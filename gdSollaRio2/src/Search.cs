/*
 * Filters the rows of SamplePlugin.CardsDataset's c table by a list of SearchInfo criteria. Find
 * passes each row and criterion to Matches, then keeps the row if all, or any, of the criteria
 * matched. Matches compares text case-insensitively with word operations and numbers with
 * comparison operators. It chooses by the criterion's DataType, which Page.GetDbType gives for
 * each column.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace gdSollaRio2
{
    /// <summary>
    /// Finds the cards of SamplePlugin.CardsDataset that meet the criteria chosen in
    /// QuickNavigation. Values are compared in code; no filter expression is built from the key.
    /// </summary>
    public class Search
    {
        public enum DataType
        {
            String,
            Int,
            Float
        }

        /// <summary>
        /// Serializable lets BinaryFormatter, which Serialization uses, store the criteria with all
        /// five fields.
        /// </summary>
        [Serializable]
        public class SearchInfo
        {
            private string key;
            private string field;
            private DataType dataType;
            private string operation;
            private SortOrder sortOrder;

            /// <summary>
            /// Leaves Field null, which Matches treats as matching every row.
            /// </summary>
            public SearchInfo()
            {
            }

            public SearchInfo(string key, string field, DataType dataType, string operation, SortOrder sortOrder)
            {
                this.key = key;
                this.field = field;
                this.dataType = dataType;
                this.operation = operation;
                this.sortOrder = sortOrder;
            }

            public string Key
            {
                get { return key; }
                set { key = value; }
            }

            public string Field
            {
                get { return field; }
                set { field = value; }
            }

            public DataType DataType
            {
                get { return dataType; }
                set { dataType = value; }
            }

            public string Operation
            {
                get { return operation; }
                set { operation = value; }
            }
        }

        /// <summary>
        /// Rows meeting all the criteria when matchAll is true, else rows meeting any of them.
        /// </summary>
        internal static cards.cRow[] Find(ArrayList searchInfos, bool matchAll)
        {
            ArrayList found = new ArrayList();
            foreach (cards.cRow row in SamplePlugin.CardsDataset.c.Rows)
            {
                // With an empty list, all stays true and any stays false. matchAll then returns
                // every row, and match-any returns none.
                bool all = true;
                bool any = false;
                foreach (SearchInfo si in searchInfos)
                {
                    if (Matches(row, si))
                        any = true;
                    else
                        all = false;
                }
                if (matchAll ? all : any)
                {
                    found.Add(row);
                }
            }
            // Rows come back in table order.
            return (cards.cRow[])found.ToArray(typeof(cards.cRow));
        }

        private static bool Matches(cards.cRow row, SearchInfo si)
        {
            // Quick Navigation allows Ok with no filter chosen: such a criterion keeps every row.
            if (si.Field == null)
                return true;
            // A missing value never matches, not even for "is not".
            if (row.IsNull(si.Field))
                return false;

            if (si.DataType == DataType.String)
            {
                string value = ((string)row[si.Field]).ToLower();
                // A null key counts as empty. Then "contains", "starts with" and "ends with" match
                // any non-null value, and "is" matches only an empty one.
                string key = (si.Key == null) ? "" : si.Key.ToLower();
                switch (si.Operation)
                {
                    case "contains": return value.Contains(key);
                    case "is": return value == key;
                    case "is not": return value != key;
                    case "starts with": return value.StartsWith(key);
                    case "ends with": return value.EndsWith(key);
                }
                // An unknown text operation rejects the row.
                return false;
            }

            // The key is parsed with the current culture, as QuickNavigation.isFloat does.
            float number;
            // A key that does not parse, null included, rejects every row for this criterion; for
            // example, "abc" with ">" matches nothing.
            if (!float.TryParse(si.Key, out number))
                return false;
            // Convert.ToSingle reads the int columns t, r and b as well as the float ones. For
            // example, rating code 2 passes ">= 1".
            float rowValue = Convert.ToSingle(row[si.Field]);
            switch (si.Operation)
            {
                case "=": return rowValue == number;
                case "!=": return rowValue != number;
                case ">": return rowValue > number;
                case "<": return rowValue < number;
                case ">=": return rowValue >= number;
                case "<=": return rowValue <= number;
            }
            // An unknown numeric operation rejects the row.
            return false;
        }
    }
}
