/*
 * A small tool window that lets the user choose a sort field and order, step through pages, and
 * build one filter condition for the credit card list. Sort selections write straight into
 * SortField and SortOrder. Filter controls fill SearchInfo1 as they change, and prepareResults
 * turns the typed or picked value into the stored form, building a one-element SearchInfos array.
 * The host reads the results through the PageChanged and ApplyChanges events. Ok raises
 * ApplyChanges and closes the window, while Apply raises it, recomputes the page count from
 * SamplePlugin.CurrentPage and keeps the window open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace gdSollaRio2
{
    public class QuickNavigation : Form
    {
        /// <summary>
        /// The position of each entry matters: prepareResults stores a type or rating as its
        /// zero-based index here, and a reward as its index plus one. Reordering these arrays
        /// changes the stored values.
        /// </summary>
        public static string[] cardTypes = { "Visa", "MasterCard", "Discover Card", "American Express", "Store Issued", "Other" };
        public static string[] cardRatings = { "Poor", "Fair", "Good" };
        public static string[] cardRewards = { "Airline", "Auto Discounts", "Cash Back", "College", "Charity",
                                      "Fuel Rewards", "Hotel Stays", "Investment", "No Rewards", "Miscellaneous",
                                      "Store Savings", "Travel" };

        private bool sortingModified = false;
        private bool pagingModified = false;
        private bool filteringModified = false;

        public delegate void PageChangedEventHandler(object sender, int newPage);

        private IContainer components = null;

        /// <summary>
        /// Loads the window icon from an embedded resource stream and closes the stream once the
        /// Icon has been built from it.
        /// </summary>
        public QuickNavigation()
        {
            InitializeComponent();
            var res = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("gdSollaRio2.plugin.ico");
            this.Icon = new Icon(res);
            res.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbSortType = new System.Windows.Forms.ComboBox();
            this.cmbSortOrder = new System.Windows.Forms.ComboBox();
            this.cmbFilter1Query = new System.Windows.Forms.ComboBox();
            this.grpSort = new System.Windows.Forms.GroupBox();
            this.txtPage = new System.Windows.Forms.MaskedTextBox();
            this.btnPagingRR = new System.Windows.Forms.Button();
            this.btnPagingR = new System.Windows.Forms.Button();
            this.btnPagingL = new System.Windows.Forms.Button();
            this.btnPagingLL = new System.Windows.Forms.Button();
            this.grpFilter = new System.Windows.Forms.GroupBox();
            this.cmbFilter1Op = new System.Windows.Forms.ComboBox();
            this.pnlFilter1Query = new System.Windows.Forms.Panel();
            this.txtFilter1Query = new System.Windows.Forms.MaskedTextBox();
            this.cmbFilter1Type = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpPage = new System.Windows.Forms.GroupBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.grpSort.SuspendLayout();
            this.grpFilter.SuspendLayout();
            this.pnlFilter1Query.SuspendLayout();
            this.grpPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbSortType
            // 
            this.cmbSortType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.cmbSortType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSortType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbSortType.ForeColor = System.Drawing.Color.Black;
            this.cmbSortType.FormattingEnabled = true;
            this.cmbSortType.Location = new System.Drawing.Point(6, 19);
            this.cmbSortType.Name = "cmbSortType";
            this.cmbSortType.Size = new System.Drawing.Size(104, 21);
            this.cmbSortType.TabIndex = 0;
            this.cmbSortType.SelectedIndexChanged += new System.EventHandler(this.cmbSortType_SelectedIndexChanged);
            // 
            // cmbSortOrder
            // 
            this.cmbSortOrder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.cmbSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSortOrder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbSortOrder.ForeColor = System.Drawing.Color.Black;
            this.cmbSortOrder.FormattingEnabled = true;
            this.cmbSortOrder.Location = new System.Drawing.Point(116, 19);
            this.cmbSortOrder.Name = "cmbSortOrder";
            this.cmbSortOrder.Size = new System.Drawing.Size(100, 21);
            this.cmbSortOrder.TabIndex = 1;
            this.cmbSortOrder.SelectedIndexChanged += new System.EventHandler(this.cmbSortOrder_SelectedIndexChanged);
            // 
            // cmbFilter1Query
            // 
            this.cmbFilter1Query.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.cmbFilter1Query.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFilter1Query.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbFilter1Query.ForeColor = System.Drawing.Color.Black;
            this.cmbFilter1Query.FormattingEnabled = true;
            this.cmbFilter1Query.Items.AddRange(new object[] {
            "Visa",
            "MasterCard",
            "Discover Card",
            "American Express"});
            this.cmbFilter1Query.Location = new System.Drawing.Point(190, 19);
            this.cmbFilter1Query.Name = "cmbFilter1Query";
            this.cmbFilter1Query.Size = new System.Drawing.Size(104, 21);
            this.cmbFilter1Query.TabIndex = 4;
            this.cmbFilter1Query.SelectedIndexChanged += new System.EventHandler(this.cmbFilter1Query_SelectedIndexChanged);
            // 
            // grpSort
            // 
            this.grpSort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSort.Controls.Add(this.cmbSortType);
            this.grpSort.Controls.Add(this.cmbSortOrder);
            this.grpSort.Location = new System.Drawing.Point(11, 12);
            this.grpSort.Name = "grpSort";
            this.grpSort.Size = new System.Drawing.Size(301, 58);
            this.grpSort.TabIndex = 0;
            this.grpSort.TabStop = false;
            this.grpSort.Text = "Sort";
            // 
            // txtPage
            // 
            this.txtPage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPage.Enabled = false;
            this.txtPage.ForeColor = System.Drawing.Color.Black;
            this.txtPage.Location = new System.Drawing.Point(72, 25);
            this.txtPage.Mask = "90\\/90";
            this.txtPage.Name = "txtPage";
            this.txtPage.Size = new System.Drawing.Size(35, 13);
            this.txtPage.TabIndex = 3;
            // 
            // btnPagingRR
            // 
            this.btnPagingRR.Location = new System.Drawing.Point(137, 20);
            this.btnPagingRR.Name = "btnPagingRR";
            this.btnPagingRR.Size = new System.Drawing.Size(27, 23);
            this.btnPagingRR.TabIndex = 5;
            this.btnPagingRR.Text = ">>";
            this.btnPagingRR.UseVisualStyleBackColor = true;
            this.btnPagingRR.Click += new System.EventHandler(this.btnPagingRR_Click);
            // 
            // btnPagingR
            // 
            this.btnPagingR.Location = new System.Drawing.Point(108, 20);
            this.btnPagingR.Name = "btnPagingR";
            this.btnPagingR.Size = new System.Drawing.Size(27, 23);
            this.btnPagingR.TabIndex = 4;
            this.btnPagingR.Text = ">";
            this.btnPagingR.UseVisualStyleBackColor = true;
            this.btnPagingR.Click += new System.EventHandler(this.btnPagingR_Click);
            // 
            // btnPagingL
            // 
            this.btnPagingL.Location = new System.Drawing.Point(39, 20);
            this.btnPagingL.Name = "btnPagingL";
            this.btnPagingL.Size = new System.Drawing.Size(27, 23);
            this.btnPagingL.TabIndex = 2;
            this.btnPagingL.Text = "<";
            this.btnPagingL.UseVisualStyleBackColor = true;
            this.btnPagingL.Click += new System.EventHandler(this.btnPagingL_Click);
            // 
            // btnPagingLL
            // 
            this.btnPagingLL.Location = new System.Drawing.Point(9, 20);
            this.btnPagingLL.Name = "btnPagingLL";
            this.btnPagingLL.Size = new System.Drawing.Size(27, 23);
            this.btnPagingLL.TabIndex = 1;
            this.btnPagingLL.Text = "<<";
            this.btnPagingLL.UseVisualStyleBackColor = true;
            this.btnPagingLL.Click += new System.EventHandler(this.btnPagingLL_Click);
            // 
            // grpFilter
            // 
            this.grpFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpFilter.Controls.Add(this.cmbFilter1Op);
            this.grpFilter.Controls.Add(this.pnlFilter1Query);
            this.grpFilter.Controls.Add(this.cmbFilter1Type);
            this.grpFilter.Controls.Add(this.cmbFilter1Query);
            this.grpFilter.Location = new System.Drawing.Point(11, 140);
            this.grpFilter.Name = "grpFilter";
            this.grpFilter.Size = new System.Drawing.Size(301, 58);
            this.grpFilter.TabIndex = 2;
            this.grpFilter.TabStop = false;
            this.grpFilter.Text = "Filter";
            // 
            // cmbFilter1Op
            // 
            this.cmbFilter1Op.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.cmbFilter1Op.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFilter1Op.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbFilter1Op.ForeColor = System.Drawing.Color.Black;
            this.cmbFilter1Op.FormattingEnabled = true;
            this.cmbFilter1Op.Location = new System.Drawing.Point(116, 19);
            this.cmbFilter1Op.Name = "cmbFilter1Op";
            this.cmbFilter1Op.Size = new System.Drawing.Size(68, 21);
            this.cmbFilter1Op.TabIndex = 1;
            this.cmbFilter1Op.SelectedIndexChanged += new System.EventHandler(this.cmbFilter1Op_SelectedIndexChanged);
            // 
            // pnlFilter1Query
            // 
            this.pnlFilter1Query.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.pnlFilter1Query.Controls.Add(this.txtFilter1Query);
            this.pnlFilter1Query.Location = new System.Drawing.Point(190, 19);
            this.pnlFilter1Query.Name = "pnlFilter1Query";
            this.pnlFilter1Query.Size = new System.Drawing.Size(104, 21);
            this.pnlFilter1Query.TabIndex = 2;
            // 
            // txtFilter1Query
            // 
            this.txtFilter1Query.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilter1Query.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.txtFilter1Query.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtFilter1Query.ForeColor = System.Drawing.Color.Black;
            this.txtFilter1Query.Location = new System.Drawing.Point(1, 4);
            this.txtFilter1Query.Name = "txtFilter1Query";
            this.txtFilter1Query.Size = new System.Drawing.Size(102, 13);
            this.txtFilter1Query.TabIndex = 0;
            this.txtFilter1Query.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFilter1Query_KeyDown);
            // 
            // cmbFilter1Type
            // 
            this.cmbFilter1Type.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(252)))), ((int)(((byte)(252)))));
            this.cmbFilter1Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFilter1Type.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbFilter1Type.ForeColor = System.Drawing.Color.Black;
            this.cmbFilter1Type.FormattingEnabled = true;
            this.cmbFilter1Type.Location = new System.Drawing.Point(6, 19);
            this.cmbFilter1Type.Name = "cmbFilter1Type";
            this.cmbFilter1Type.Size = new System.Drawing.Size(104, 21);
            this.cmbFilter1Type.TabIndex = 0;
            this.cmbFilter1Type.SelectedIndexChanged += new System.EventHandler(this.cmbFilter1Type_SelectedIndexChanged);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(76, 204);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(157, 204);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // grpPage
            // 
            this.grpPage.Controls.Add(this.txtPage);
            this.grpPage.Controls.Add(this.btnPagingLL);
            this.grpPage.Controls.Add(this.btnPagingRR);
            this.grpPage.Controls.Add(this.btnPagingL);
            this.grpPage.Controls.Add(this.btnPagingR);
            this.grpPage.Location = new System.Drawing.Point(11, 76);
            this.grpPage.Name = "grpPage";
            this.grpPage.Size = new System.Drawing.Size(301, 58);
            this.grpPage.TabIndex = 1;
            this.grpPage.TabStop = false;
            this.grpPage.Text = "Page";
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(238, 204);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 5;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // QuickNavigation
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(322, 239);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.grpPage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpFilter);
            this.Controls.Add(this.grpSort);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "QuickNavigation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " Quick Navigation - Credit Cards Tool";
            this.Load += new System.EventHandler(this.QuickNavigation_Load);
            this.grpSort.ResumeLayout(false);
            this.grpFilter.ResumeLayout(false);
            this.pnlFilter1Query.ResumeLayout(false);
            this.pnlFilter1Query.PerformLayout();
            this.grpPage.ResumeLayout(false);
            this.grpPage.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private ComboBox cmbSortType;
        private ComboBox cmbSortOrder;
        private ComboBox cmbFilter1Query;
        private GroupBox grpSort;
        private GroupBox grpFilter;
        private ComboBox cmbFilter1Type;
        private Panel pnlFilter1Query;
        private MaskedTextBox txtFilter1Query;
        private Button btnPagingRR;
        private Button btnPagingR;
        private Button btnPagingL;
        private Button btnPagingLL;
        private MaskedTextBox txtPage;
        private Button btnOk;
        private Button btnCancel;
        private ComboBox cmbFilter1Op;
        private Button btnApply;


        private string sortField = "a";

        public string SortField
        {
            get { return sortField; }
            set { sortField = value; }
        }

        private SortOrder sortOrder;

        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }

        /// <summary>
        /// Collects field, data type and operation for the single filter row as the combo boxes
        /// change. prepareResults copies these into a new SearchInfo together with the converted
        /// value.
        /// </summary>
        private Search.SearchInfo SearchInfo1 = new Search.SearchInfo();
        private GroupBox grpPage;

        private Search.SearchInfo[] searchInfos;

        /// <summary>
        /// Puts a saved filter back into the controls. The type must be selected first, because its
        /// handler refills the operation and value lists and resets them to index 0; the operation
        /// and value are then set over those defaults.
        /// </summary>
        internal void PreloadSearchInfo(Search.SearchInfo si)
        {

            cmbFilter1Type.SelectedItem = Page.GetName(si.Field);
            cmbFilter1Op.SelectedItem = si.Operation;
            if (Page.GetDbType(si.Field) == Search.DataType.Int)
            {
                int i;

                if (int.TryParse(si.Key, out i))
                {
                    // Int keys are list indexes. Field "b" is stored one-based by prepareResults,
                    // so a stored 3 selects index 2.
                    cmbFilter1Query.SelectedIndex = ((si.Field == "b") ? i - 1 : i);
                }
                else
                {
                    cmbFilter1Query.SelectedItem = si.Key;
                }
            }
            else
            {
                txtFilter1Query.Text = si.Key;
            }

            // The selection handlers above each set this flag, so it is cleared here to mark the
            // restored filter as unchanged.
            filteringModified = false;
        }


        #region Events
        /// <summary>
        /// Private backing delegates behind public add/remove accessors, so only this form can
        /// raise PageChanged and ApplyChanges.
        /// </summary>
        private event PageChangedEventHandler pageChanged;


        public event PageChangedEventHandler PageChanged { add { pageChanged += value; } remove { pageChanged -= value; } }

        private event EventHandler applyChanges;

        public event EventHandler ApplyChanges { add { applyChanges += value; } remove { applyChanges -= value; } }
        #endregion

        /// <summary>
        /// Reconfigures the value and operation controls for the chosen filter field. List-valued
        /// fields hide the text panel and pick from a combo box. Text, APR and Fee fields show the
        /// masked text box instead.
        /// </summary>
        private void cmbFilter1Type_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the mask first keeps an APR or Fee mask from applying to values set for
            // other fields.
            this.txtFilter1Query.Mask = string.Empty;
            switch (cmbFilter1Type.SelectedItem as string)
            {
                case "Type":
                    this.pnlFilter1Query.Visible = false;
                    cmbFilter1Query.Items.Clear();
                    cmbFilter1Query.Items.AddRange(cardTypes);
                    // Selecting index 0 fires cmbFilter1Query_SelectedIndexChanged, which copies
                    // the item into txtFilter1Query. That text box is where prepareResults reads
                    // the value for every field type.
                    cmbFilter1Query.SelectedIndex = 0;
                    cmbFilter1Op.Items.Clear();
                    cmbFilter1Op.Items.AddRange(new string[] { "=", "!=" });
                    cmbFilter1Op.SelectedIndex = 0;
                    break;
                case "Reward":
                    this.pnlFilter1Query.Visible = false;
                    cmbFilter1Query.Items.Clear();
                    cmbFilter1Query.Items.AddRange(cardRewards);
                    cmbFilter1Query.SelectedIndex = 0;
                    cmbFilter1Op.Items.Clear();
                    cmbFilter1Op.Items.AddRange(new string[] { "=", "!=" });
                    cmbFilter1Op.SelectedIndex = 0;
                    break;
                case "Credit rating":
                    this.pnlFilter1Query.Visible = false;
                    cmbFilter1Query.Items.Clear();
                    cmbFilter1Query.Items.AddRange(cardRatings);
                    cmbFilter1Query.SelectedIndex = 0;
                    cmbFilter1Op.Items.Clear();
                    cmbFilter1Op.Items.AddRange(new string[] { "=", ">", "<", ">=", "<=", "!=" });
                    cmbFilter1Op.SelectedIndex = 0;
                    break;
                case "Issuer":
                case "Name":
                    this.pnlFilter1Query.Visible = true;
                    this.pnlFilter1Query.BringToFront();
                    txtFilter1Query.Clear();
                    cmbFilter1Op.Items.Clear();
                    cmbFilter1Op.Items.AddRange(new string[] { "contains", "is", "is not", "starts with", "ends with" });
                    cmbFilter1Op.SelectedIndex = 0;
                    break;
                case "APR":
                    this.pnlFilter1Query.Visible = true;
                    this.pnlFilter1Query.BringToFront();
                    txtFilter1Query.Clear();
                    this.txtFilter1Query.Mask = "90\\.09%";
                    cmbFilter1Op.Items.Clear();
                    cmbFilter1Op.Items.AddRange(new string[] { "=", ">", "<", ">=", "<=", "!=" });
                    cmbFilter1Op.SelectedIndex = 0;
                    break;
                case "Fee":
                    this.pnlFilter1Query.Visible = true;
                    this.pnlFilter1Query.BringToFront();
                    txtFilter1Query.Clear();
                    this.txtFilter1Query.Mask = "\\$90\\.09";
                    cmbFilter1Op.Items.Clear();
                    cmbFilter1Op.Items.AddRange(new string[] { "=", ">", "<", ">=", "<=", "!=" });
                    cmbFilter1Op.SelectedIndex = 0;
                    break;
            }

            // Field and data type are set after the switch, so a field name outside the cases
            // still updates SearchInfo1 while keeping the previous lists.
            SearchInfo1.Field = Page.GetDbField(cmbFilter1Type.SelectedItem as string);
            SearchInfo1.DataType = Page.GetDbType(SearchInfo1.Field);

            filteringModified = true;
        }

        private void cmbFilter1Query_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtFilter1Query.Text = cmbFilter1Query.SelectedItem as string;
            filteringModified = true;
        }

        private void cmbSortType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SortField = Page.GetDbField(cmbSortType.SelectedItem as string);
        }

        private void cmbSortOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is cast straight to the enum. It maps to the right member only while the
            // names from Enum.GetNames, which come in value order, have values running 0, 1, 2 in
            // that order.
            this.SortOrder = (SortOrder)cmbSortOrder.SelectedIndex;
        }

        /// <summary>
        /// The lists must be filled before any selection is made. Selecting the sort type fires its
        /// handler, which writes SortField back through Page.GetDbField.
        /// </summary>
        private void QuickNavigation_Load(object sender, EventArgs e)
        {
            
            cmbSortType.Items.AddRange(new object[] {"Name",
                                                     "APR",
                                                     "Type",
                                                     "Credit rating",
                                                     "Fee",
                                                     "Issuer",
                                                     "Reward"});
            cmbSortOrder.Items.AddRange(Enum.GetNames(typeof(SortOrder)));

            cmbFilter1Type.Items.AddRange(new object[] {"Name",
                                                        "APR",
                                                        "Type",
                                                        "Credit rating",
                                                        "Fee",
                                                        "Issuer",
                                                        "Reward"});

            updatePageStats();
            cmbSortType.SelectedItem = Page.GetName(this.SortField ?? "a");
            cmbSortOrder.SelectedIndex = (int)this.SortOrder;
        }

        internal Search.SearchInfo[] SearchInfos
        {
            get { return searchInfos; }
            private set { searchInfos = value; }
        }

        private int maxPages;

        public int MaxPages
        {
            get { return maxPages; }
            set
            {
                maxPages = value;
                updatePageStats();
            }
        }

        private int currentPage;

        /// <summary>
        /// Out-of-range values are clamped by setting the property again. For example, with
        /// maxPages 3, setting 5 becomes a set of 3, and setting -1 becomes a set of 0. PageChanged
        /// is raised only when the stored page actually changes.
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage == value)
                {
                    return;
                }
                else if (value < 0)
                {
                    this.CurrentPage = 0;
                    return;
                }
                else if (value > this.maxPages)
                {
                    this.CurrentPage = this.maxPages;
                    return;
                }

                currentPage = value;

                this.updatePageStats();

                this.OnPageChanged(this.CurrentPage);
            }
        }

        #region Paging

        private void updatePageStats()
        {
            // Shows one-based page numbers with two digits. For example, currentPage 0 with
            // maxPages 2 reads "01/03".
            txtPage.Text = (this.CurrentPage + 1).ToString("00") + "/" + (this.MaxPages + 1).ToString("00");

        }

        protected void OnPageChanged(int newPage)
        {
            if (pageChanged != null)
            {
                pageChanged(this, newPage);
            }
        }

        protected void OnApplyChanges()
        {
            if (applyChanges != null)
            {
                applyChanges(this, EventArgs.Empty);
            }
        }

        private void btnPagingLL_Click(object sender, EventArgs e)
        {
            this.CurrentPage = 0;
        }

        private void btnPagingL_Click(object sender, EventArgs e)
        {
            // These steps rely on the CurrentPage setter to clamp at the first and last page.
            this.CurrentPage--;
        }

        private void btnPagingR_Click(object sender, EventArgs e)
        {
            this.CurrentPage++;
        }

        private void btnPagingRR_Click(object sender, EventArgs e)
        {
            this.CurrentPage = this.MaxPages;
        }
        #endregion

        /// <summary>
        /// If validation fails, the window stays open with focus on the value box. On success the
        /// dialog result is OK, the host is notified, and then the form closes.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!prepareResults())
                return;

            this.DialogResult = DialogResult.OK;

            OnApplyChanges();

            this.Close();

            

        }

        /// <summary>
        /// Converts the value text into its stored form for the current field. On an invalid number
        /// it shows a message and returns false without changing the previous results beyond
        /// starting a new array.
        /// </summary>
        private bool prepareResults()
        {
            searchInfos = new Search.SearchInfo[1];

            string val;

            val = this.txtFilter1Query.Text;
            switch (SearchInfo1.Field)
            {
                case "f": //fee
                    // The Fee mask begins with a literal "$", which is removed here, so "$12.50"
                    // becomes "12.50" before the float check.
                    val = val.Remove(0, 1);
                    if (isFloat(val))
                        break;
                    txtFilter1Query.Focus();
                    MessageBox.Show("Invalid value");
                    return false;
                case "a": //apr
                    // The APR mask ends with a literal "%", which is dropped here, so "12.50%"
                    // becomes "12.50".
                    val = val.Substring(0, val.Length - 1);
                    if (isFloat(val))
                        break;
                    txtFilter1Query.Focus();
                    MessageBox.Show("Invalid value");
                    return false;
                // Names are replaced by their index in cardRatings, for example "Good" becomes
                // "2". A name not found in the list is left as text.
                case "r":
                    for (int i = 0; i < cardRatings.Length; i++)
                    {
                        if (cardRatings[i] == val)
                        {
                            val = i.ToString();
                            break;
                        }
                    }
                    break;
                case "t":
                    for (int i = 0; i < cardTypes.Length; i++)
                    {
                        if (cardTypes[i] == val)
                        {
                            val = i.ToString();
                            break;
                        }
                    }
                    break;
                // Rewards are stored one-based, so "Airline" becomes "1". PreloadSearchInfo
                // subtracts the one again.
                case "b":
                    for (int i = 0; i < cardRewards.Length; i++)
                    {
                        if (cardRewards[i] == val)
                        {
                            val = (i + 1).ToString();
                            break;
                        }
                    }
                    break;
            }

            // The filter entry carries SortOrder.None; sorting travels separately through the
            // SortField and SortOrder properties.
            this.SearchInfos[0] = new Search.SearchInfo(val, SearchInfo1.Field, SearchInfo1.DataType, SearchInfo1.Operation, SortOrder.None);
            return true;
        }

        private void cmbFilter1Op_SelectedIndexChanged(object sender, EventArgs e)
        {
            SearchInfo1.Operation = cmbFilter1Op.SelectedItem as string;
            filteringModified = true;
        }

        /// <summary>
        /// Return acts like the Ok button. Every other key marks the filter as changed.
        /// </summary>
        private void txtFilter1Query_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnOk_Click(sender, e);
                return;
            }
            filteringModified = true;
        }

        private bool isFloat(string s)
        {
            float f;

            return float.TryParse(s, out f);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Applies without closing. It then recomputes the last page index from the element count
        /// at five per page: 12 elements give 12/5 = 2, which stays 2 (three pages), while 10
        /// elements give 2, and 10 ≥ 10 lowers it to 1 (two pages). Finally it syncs to the
        /// plugin's page index.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (!prepareResults())
                return;
            OnApplyChanges();
            
            this.MaxPages = (SamplePlugin.CurrentPage.Elements.Count / 5);
            if (this.MaxPages*5 >= SamplePlugin.CurrentPage.Elements.Count && this.MaxPages > 0)
                MaxPages -= 1;
            this.CurrentPage = SamplePlugin.CurrentPage.PageIndex;
        }
    }
}
