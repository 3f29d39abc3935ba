/*
 * Shows the details of one card inside a fixed-size user control. LoadData is the entry point: it
 * finds the card's row and description row in the shared SamplePlugin.CardsDataset tables,
 * downloading the description as XML when it is not cached yet. It then fills the labels, renders
 * the decoded description in a WebBrowser and attaches URLs to the three links. On a download or
 * parse failure, showError replaces the whole view with a message. All three links share one click
 * handler, which opens the URL stored in the clicked link.
 */
namespace gdSollaRio2
{
	using System;
	using System.Drawing;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Data;
	using System.Runtime.InteropServices;
	using System.IO;
	using System.Net;
	using System.Xml;
	using System.Text;
	
	using static gdSollaRio2.cards;
	
	/// <summary>
	/// Exposed to COM under this fixed class id.
	/// </summary>
	[ComVisible(true), GuidAttribute("DCE5E55F-5868-47d9-B6AF-0983049ECC76")]
	public class DetailsView : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblIssuer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.LinkLabel lnkApplicationUrl;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblApr;
		private System.Windows.Forms.Label lblFee;
		private System.Windows.Forms.LinkLabel lnkReviews;
		private System.Windows.Forms.LinkLabel lnkInfo;
		/// <summary>
		/// pnlMain fills the control and is added before lblError, so it lies on top of lblError
		/// until showError hides it.
		/// </summary>
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.Label lblPhone;
		private System.Windows.Forms.Panel pnlDetails;
		private System.Windows.Forms.Label lblReward;
		private System.Windows.Forms.Label lblCreditRating;
		
		public DetailsView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		public void LoadData(int cardId)
		{
			// Rows.Find needs a primary key on the table, so the key columns are set once, on
			// first use, for both tables.
			if (SamplePlugin.CardsDataset.c.PrimaryKey.Length == 0) {
			SamplePlugin.CardsDataset.c.PrimaryKey = new DataColumn[] {SamplePlugin.CardsDataset.c.Columns["i"]};}
			if (SamplePlugin.CardsDataset.cardDesc.PrimaryKey.Length == 0) {
			SamplePlugin.CardsDataset.cardDesc.PrimaryKey = new DataColumn[] {SamplePlugin.CardsDataset.cardDesc.Columns["id"]};}
			
			cRow item = (cRow)SamplePlugin.CardsDataset.c.Rows.Find(cardId);
			if (item == null) {
				// An unknown card is a caller error and is thrown, unlike a missing description,
				// which is fetched or reported in the view.
				throw new ArgumentException("no card " + cardId);
			}
			
			cardDescRow descr = (cardDescRow)SamplePlugin.CardsDataset.cardDesc.Rows.Find(cardId);
			if (descr == null) {
				//load descr remotely
				WebClient c = new WebClient();
				try {
					using (Stream data = c.OpenRead(String.Format("http://www.cardportal.example/Finance/rss/carddetails.php?id={0}", cardId))) {
						// ReadXml merges the downloaded rows into the cached table, so later calls
						// for the same card skip the download.
						SamplePlugin.CardsDataset.cardDesc.ReadXml(data);
					}
					descr = (cardDescRow)SamplePlugin.CardsDataset.cardDesc.Rows.Find(cardId);
					if (descr == null) {
						// A download that parses but lacks this card is routed to the same
						// parse-error message.
						throw new XmlException();
					}
				} catch (WebException) {
					showError("An error occurred while downloading card info: please check your internet connection");					
					// Returning here leaves the labels and links unfilled; only the error text is
					// shown.
					return;
				} catch (XmlException) {
					showError("An error occurred while parsing card info.");
					return;
				}
			}
			
			Page p = new Page();
			p.SetProperties(item);
			
			lblIssuer.Text = "Issuer: " + p.Issuer;
			
			// For example, an Apr of 12.5 shows as "12.50%", and 0 shows as "0.00%" in green.
			lblApr.Text = p.Apr.ToString("0.00") + "%";
			if (p.Apr == 0) {
				lblApr.ForeColor = Color.Green;
			}
			
			// A negative fee stands for terms that vary and shows "See terms"; 0 shows "$0" in
			// green.
			if (p.Fee >= 0) {
				lblFee.Text = "$" + p.Fee.ToString();
				if (p.Fee == 0) {
					lblFee.ForeColor = Color.Green;
				}
			} else {
				lblFee.Text = "See terms";
			}
			
			pictureBox1.Image = p.Image;
			lblCreditRating.Text = "Credit rating: " + p.CardRating;
			lblReward.Text = p.Reward;
			
			// The description is stored as base64 of UTF-8 text and is wrapped in the HTML prefix
			// and suffix below.
			String details = Encoding.UTF8.GetString(Convert.FromBase64String(descr.descr));
					
			String prefix = @"<!DOCTYPE HTML PUBLIC '-//W3C//DTD HTML 4.01 Transitional//EN' 'http://www.w3.org/TR/html4/loose.dtd'>
<html>
<head>
<meta http-equiv='Content-Type' content='text/html; charset=iso-8859-1' />
<style type='text/css'>
<!--
body,td,th {
	font-size: smaller;
	font-family: 'Microsoft Sans Serif';
}
body {
	margin: 1px 1px 1px 1px;
	color:#000000;
	background-color:#FFFFFF;
}
ul {
	margin-left: 16px;
}
ul li {
	position: relative;
	margin-left: 5px;
}
-->
</style></head><body>";
			
			String suffix = @"</body></html>";
			
			
			WebBrowser browser = new WebBrowser();
			browser.AllowNavigation = false;
			browser.IsWebBrowserContextMenuEnabled = false;
			browser.Location = Point.Empty;
			// Sized to pnlDetails before it is added, then docked to fill it, so it replaces the
			// hidden text box.
			browser.MinimumSize = pnlDetails.Size;
			browser.ScriptErrorsSuppressed = true;
			browser.Size = pnlDetails.Size;
			browser.TabIndex = 13;
			browser.WebBrowserShortcutsEnabled = false;
			
			browser.DocumentText = prefix + details + suffix;
			
			pnlDetails.Controls.Add(browser);
			browser.Dock = DockStyle.Fill;
			
			txtDescription.Visible = false;
			
			lnkApplicationUrl.Links.Clear();
			
			bool canApply = false;
			// The apply URL is passed as a parameter inside a fixed redirect address stored as the
			// link's data.
			if (descr.applyUrl != null && descr.applyUrl.Length > 0) {
				lnkApplicationUrl.Text = "Apply online";
				lnkApplicationUrl.Links.Add(0, lnkApplicationUrl.Text.Length,
				                            String.Format("http://www.cardportal.example/Visit/ax.cgi?" +
				                                          "http://www.cardportal.example/Finance/Secure-Site/send.php?" +
				                                          "action=go&to={0}", descr.applyUrl));
				canApply = true;
			} else {
				lnkApplicationUrl.Text = "";
			}
			
			// A phone number alone also counts as a way to apply.
			if (descr.phone != null && descr.phone.Length > 0) {
				lblPhone.Text = descr.phone;
				canApply = true;
			}

			if (!canApply) {
				lnkApplicationUrl.Text = string.Empty;
			}
			
			lnkReviews.Links.Clear();
			// Uses the whole label text as the clickable range, with the card id in the target
			// URL.
			lnkReviews.Links.Add(0, lnkReviews.Text.Length,
				String.Format("http://www.cardportal.example/Finance/index.php?p=getreviews&db_id=33&cat_id=5&" +
				              "item_id={0}", cardId));
			
			lnkInfo.Links.Clear();
			lnkInfo.Links.Add(0,lnkInfo.Text.Length,
				String.Format("http://www.cardportal.example/Finance/index.php?p=getitem&db_id=33&item_id={0}", cardId));
		}
		
		/// <summary>
		/// Hides the main panel so the error label behind it shows.
		/// </summary>
		private void showError(string msg)
		{
			lblError.Text = msg;
			pnlMain.Visible = false;
		}
		
		/// <summary>
		/// Also handles lnkReviews and lnkInfo, as wired in InitializeComponent.
		/// </summary>
		private void lnkApplicationUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(e.Link.LinkData.ToString());
			}
			catch (Win32Exception)
			{
				// If starting the URL directly raises Win32Exception, it is passed as an argument
				// to the named executable instead.
				Process.Start("IExplore.exe", e.Link.LinkData.ToString());
			}
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Designer generated
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblIssuer = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lnkApplicationUrl = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblApr = new System.Windows.Forms.Label();
            this.lblFee = new System.Windows.Forms.Label();
            this.lnkReviews = new System.Windows.Forms.LinkLabel();
            this.lnkInfo = new System.Windows.Forms.LinkLabel();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.lblCreditRating = new System.Windows.Forms.Label();
            this.lblReward = new System.Windows.Forms.Label();
            this.pnlDetails = new System.Windows.Forms.Panel();
            this.lblPhone = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlMain.SuspendLayout();
            this.pnlDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(70, 45);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblIssuer
            // 
            this.lblIssuer.AutoSize = true;
            this.lblIssuer.Location = new System.Drawing.Point(79, 3);
            this.lblIssuer.Name = "lblIssuer";
            this.lblIssuer.Size = new System.Drawing.Size(34, 13);
            this.lblIssuer.TabIndex = 2;
            this.lblIssuer.Text = "issuer";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(79, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Apr:";
            // 
            // txtDescription
            // 
            this.txtDescription.BackColor = System.Drawing.Color.White;
            this.txtDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDescription.Location = new System.Drawing.Point(0, 0);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(198, 120);
            this.txtDescription.TabIndex = 4;
            // 
            // lnkApplicationUrl
            // 
            this.lnkApplicationUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkApplicationUrl.Location = new System.Drawing.Point(2, 189);
            this.lnkApplicationUrl.Name = "lnkApplicationUrl";
            this.lnkApplicationUrl.Size = new System.Drawing.Size(193, 13);
            this.lnkApplicationUrl.TabIndex = 5;
            this.lnkApplicationUrl.TabStop = true;
            this.lnkApplicationUrl.Text = "apply link";
            this.lnkApplicationUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkApplicationUrl_LinkClicked);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(79, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(28, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Fee:";
            // 
            // lblApr
            // 
            this.lblApr.AutoSize = true;
            this.lblApr.Location = new System.Drawing.Point(103, 18);
            this.lblApr.Name = "lblApr";
            this.lblApr.Size = new System.Drawing.Size(26, 13);
            this.lblApr.TabIndex = 8;
            this.lblApr.Text = "Apr:";
            // 
            // lblFee
            // 
            this.lblFee.AutoSize = true;
            this.lblFee.Location = new System.Drawing.Point(103, 34);
            this.lblFee.Name = "lblFee";
            this.lblFee.Size = new System.Drawing.Size(28, 13);
            this.lblFee.TabIndex = 9;
            this.lblFee.Text = "Fee:";
            // 
            // lnkReviews
            // 
            this.lnkReviews.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkReviews.AutoSize = true;
            this.lnkReviews.Location = new System.Drawing.Point(2, 216);
            this.lnkReviews.Name = "lnkReviews";
            this.lnkReviews.Size = new System.Drawing.Size(89, 13);
            this.lnkReviews.TabIndex = 10;
            this.lnkReviews.TabStop = true;
            this.lnkReviews.Text = "Available reviews";
            this.lnkReviews.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkApplicationUrl_LinkClicked);
            // 
            // lnkInfo
            // 
            this.lnkInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkInfo.AutoSize = true;
            this.lnkInfo.Location = new System.Drawing.Point(2, 231);
            this.lnkInfo.Name = "lnkInfo";
            this.lnkInfo.Size = new System.Drawing.Size(51, 13);
            this.lnkInfo.TabIndex = 11;
            this.lnkInfo.TabStop = true;
            this.lnkInfo.Text = "More info";
            this.lnkInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkApplicationUrl_LinkClicked);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.lblCreditRating);
            this.pnlMain.Controls.Add(this.lblReward);
            this.pnlMain.Controls.Add(this.pnlDetails);
            this.pnlMain.Controls.Add(this.lblPhone);
            this.pnlMain.Controls.Add(this.pictureBox1);
            this.pnlMain.Controls.Add(this.lnkInfo);
            this.pnlMain.Controls.Add(this.lnkReviews);
            this.pnlMain.Controls.Add(this.lblIssuer);
            this.pnlMain.Controls.Add(this.lblFee);
            this.pnlMain.Controls.Add(this.label1);
            this.pnlMain.Controls.Add(this.lblApr);
            this.pnlMain.Controls.Add(this.label2);
            this.pnlMain.Controls.Add(this.lnkApplicationUrl);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(198, 248);
            this.pnlMain.TabIndex = 12;
            // 
            // lblCreditRating
            // 
            this.lblCreditRating.Location = new System.Drawing.Point(79, 50);
            this.lblCreditRating.Name = "lblCreditRating";
            this.lblCreditRating.Size = new System.Drawing.Size(134, 13);
            this.lblCreditRating.TabIndex = 16;
            this.lblCreditRating.Text = "credit rating";
            // 
            // lblReward
            // 
            this.lblReward.Location = new System.Drawing.Point(0, 50);
            this.lblReward.Name = "lblReward";
            this.lblReward.Size = new System.Drawing.Size(81, 13);
            this.lblReward.TabIndex = 15;
            this.lblReward.Text = "reward";
            // 
            // pnlDetails
            // 
            this.pnlDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDetails.Controls.Add(this.txtDescription);
            this.pnlDetails.Location = new System.Drawing.Point(0, 66);
            this.pnlDetails.Name = "pnlDetails";
            this.pnlDetails.Size = new System.Drawing.Size(198, 120);
            this.pnlDetails.TabIndex = 13;
            // 
            // lblPhone
            // 
            this.lblPhone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPhone.Location = new System.Drawing.Point(98, 189);
            this.lblPhone.Name = "lblPhone";
            this.lblPhone.Size = new System.Drawing.Size(100, 13);
            this.lblPhone.TabIndex = 12;
            // 
            // lblError
            // 
            this.lblError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblError.Location = new System.Drawing.Point(5, 12);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(188, 83);
            this.lblError.TabIndex = 13;
            this.lblError.Text = "label3";
            // 
            // DetailsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.lblError);
            this.MinimumSize = new System.Drawing.Size(198, 248);
            this.Name = "DetailsView";
            this.Size = new System.Drawing.Size(198, 248);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlDetails.ResumeLayout(false);
            this.pnlDetails.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
