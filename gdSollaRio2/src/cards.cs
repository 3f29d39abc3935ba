using System;
using System.Data;

namespace gdSollaRio2
{
    /// <summary>
    /// Typed dataset of the card feed: table c holds one row per card, table cardDesc the details
    /// that DetailsView downloads one card at a time. Both read the feed's XML with ReadXml.
    /// </summary>
    public class cards : DataSet
    {
        private cDataTable tableC;
        private cardDescDataTable tableCardDesc;

        public cards()
        {
            this.DataSetName = "cards";
            tableC = new cDataTable();
            tableCardDesc = new cardDescDataTable();
            this.Tables.Add(tableC);
            this.Tables.Add(tableCardDesc);
        }

        public cDataTable c
        {
            get { return tableC; }
        }

        public cardDescDataTable cardDesc
        {
            get { return tableCardDesc; }
        }

        /// <summary>
        /// Columns: i id, n name, e issuer, t type, r credit rating, b reward (one-based), a APR %,
        /// f annual fee $, u web page, m image URL.
        /// </summary>
        public class cDataTable : DataTable
        {
            public cDataTable() : base("c")
            {
                Columns.Add("i", typeof(int));
                Columns.Add("n", typeof(string));
                Columns.Add("e", typeof(string));
                Columns.Add("t", typeof(int));
                Columns.Add("r", typeof(int));
                Columns.Add("b", typeof(int));
                Columns.Add("a", typeof(float));
                Columns.Add("f", typeof(float));
                Columns.Add("u", typeof(string));
                Columns.Add("m", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(cRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new cRow(builder);
            }
        }

        public class cRow : DataRow
        {
            internal cRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        /// <summary>
        /// Columns: id card id, descr base64 of the UTF-8 HTML description, applyUrl, phone.
        /// </summary>
        public class cardDescDataTable : DataTable
        {
            public cardDescDataTable() : base("cardDesc")
            {
                Columns.Add("id", typeof(int));
                Columns.Add("descr", typeof(string));
                Columns.Add("applyUrl", typeof(string));
                Columns.Add("phone", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(cardDescRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new cardDescRow(builder);
            }
        }

        public class cardDescRow : DataRow
        {
            internal cardDescRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string descr
            {
                get { return IsNull("descr") ? null : (string)this["descr"]; }
            }

            public string applyUrl
            {
                get { return IsNull("applyUrl") ? null : (string)this["applyUrl"]; }
            }

            public string phone
            {
                get { return IsNull("phone") ? null : (string)this["phone"]; }
            }
        }
    }
}
