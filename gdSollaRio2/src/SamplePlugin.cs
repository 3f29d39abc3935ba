using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Interop.GoogleDesktopAPI2;
using Interop.GoogleDesktopDisplay;

using JockerSoft.Utils;

using GoogleDesktopDisplay = Interop.GoogleDesktopDisplay;
using ImageConverter = JockerSoft.Utils.ImageConverter;

using System.Drawing;


namespace gdSollaRio2
{
	/*
	 * The SamplePlugin class implements the Display Plugin interface. The 
	 * Display architecture is different to the Sidebar. There is one instance of Display 
	 * plugin per user, regardless of the number of monitors. When Display is active, any
	 * number of instances of the Display gadget can be created on the desktops.
	 * Each gadget uses the same plugin "gdSollaRio2.SamplePlugin".
	 */
	[Guid("09222519-ED60-47c7-901F-A97353434AF3")]
	public class SamplePlugin : GoogleDesktopDisplayPluginHelperClass, IGoogleDesktopDisplayPluginHandler2,
		IPersistStreamInit, IObjectWithSite, ISpecifyPropertyPages
	{
		#region Constants and Statics
		// Use this for a new installation
		private static string controlGuid = "{09222519-ED60-47c7-901F-A97353434AF3}";
		private static string pluginName = "Credit Card Tool";
        private static string pluginDescShort = "The largest free direct access credit card database on the internet";
        private static string pluginDesc = "Offers from more than 30 issuers with an analysis of over 200 cards. Apply on-line or by phone.";
		private static string aboutStr = "Card Atlas's credit card database\nFinally puts you in control of your finances\nThis credit card tool organizes continuously updated data from hundreds of card offers in the United States of America. Intended use is intended for initial research used to compare credit card offers and to make informed decisions before applying for a credit card. \r\nThese offers are maintained by Card Atlas staff members and issuing banks / institutions.\r\nPlease contact support for problems or suggestions (http://www.cardatlas.example/contact.shtml)\r\nThis data is subject to Card Atlas's terms and conditions, and disclaimer that can be found at http://www.cardatlas.example/terms.shtml";
		// there are 6 possible item layouts
		private const int itemRotateMax = 6;
		// version number for serialization file format
		private const int dataVersion = 1;
		#endregion
		#region Private Instance Variables
		private int itemRotate;
		private int itemStart;
		private GoogleDesktopDisplayContentItemLayout contentLayout;
		private bool firstTime;
		private IGoogleDesktopDisplaySite displaySite;
		private bool isDirty;
		private System.Windows.Forms.Timer timerRefreshItems;
		private System.Windows.Forms.Timer timerUpdateFeed;
		private bool firstTimeChangeItemsCalled = true;
		internal GoogleDesktopDisplayTarget display_target;
		#endregion
		#region Public Instance Variables
		static internal IGoogleDesktopDisplayContentItemHandler ErrorItem = null;
		static internal IGoogleDesktopDisplayContentItemHandler MessageItem = null;
		#endregion
		/// <summary>
		/// True while an error item is set; ChangeItems then shows only the error and/or message,
		/// never the card list.
		/// </summary>
		static internal bool ErrorOccurred { get { return !(ErrorItem == null); } }

		#region downloadCardsCallback
		volatile bool cardsDownloadEnded;
		string cardsDownloadMessage;
		bool cardsDownloadSuccess;


		/// <summary>
		/// Runs on the "downCards" thread, so it only records the result; all display work is left
		/// to timerPollDownload_Tick on the UI thread. The ended flag is written last, so the timer
		/// never sees it before the result.
		/// </summary>
		private void downloadCardsCallback (bool success, string msg){
			cardsDownloadSuccess = success;
			cardsDownloadMessage = msg;
			cardsDownloadEnded = true;
		}
		private System.Windows.Forms.Timer timerPollDownload;
		/// <summary>
		/// Polls every 500 ms on the UI thread and stops itself once the download has reported. A
		/// successful download with no saved criteria shows the returned message instead of a card
		/// list.
		/// </summary>
		private void timerPollDownload_Tick(object sender, EventArgs e) {
			if(cardsDownloadEnded){
				timerPollDownload.Stop();

				if(cardsDownloadSuccess){

					// Drop any earlier error so ChangeItems does not return before drawing the
					// cards.
					ErrorItem = null;

					if(CurrentPage.SearchInfos.Count>0){
						GetCards(CurrentPage);

						MainPlugin.ChangeItems(false);
					}else{
						CreateMessage(cardsDownloadMessage);
						addPagingItem();
					}
				}else{
					CreateError (cardsDownloadMessage, true);
				}

			}
		}
		#endregion
		#region Constructors
		/// <summary>
		/// mainPlugin must be assigned and the timers created before ResetEverything, which calls
		/// MainPlugin.DownloadCards (starting timerPollDownload) and MainPlugin.Clear.
		/// </summary>
		public SamplePlugin()
		{
			try {
				#region "Set defaults"
	            mainPlugin = this;
            	
				timerPollDownload = new System.Windows.Forms.Timer ();
				timerPollDownload.Interval = 500;
				timerPollDownload.Tick += new EventHandler(timerPollDownload_Tick);

				timerRefreshItems = new System.Windows.Forms.Timer ();
				timerRefreshItems.Interval = 1000;
				timerRefreshItems.Tick += new EventHandler(timerRefreshItems_Tick);

				timerUpdateFeed = new System.Windows.Forms.Timer ();
				timerUpdateFeed.Interval = 60000;
				timerUpdateFeed.Tick += new EventHandler(timerUpdateFeed_Tick);
				timerUpdateFeed.Start();

				#endregion
				ResetEverything();
				itemStart = 0;
				// Setting the property rather than max_content_items also marks the data dirty and
				// redraws.
				MaxNumberOfItems = 7;
				}
			catch (Exception e)
			{
				logException(e);
			}
			// Outside the try, so saved preferences are still loaded when the setup above throws.
			InitNew();
		}
		#endregion

		private void timerRefreshItems_Tick (object sender, EventArgs e){
		}


		private void Initialize(){
            try
            {
				contentLayout = GoogleDesktopDisplayContentItemLayout.DisplayPluginContentItemLayoutCentered;

                isDirty = false;
                Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("gdSollaRio2.plugin.ico");
                Image sideways = new Icon(s, 16, 16).ToBitmap();
                // Building the first Icon reads the stream forward (and closes it under Mono), so
                // the 32x32 image is read from a fresh stream of the same resource.
                s = Assembly.GetExecutingAssembly().GetManifestResourceStream("gdSollaRio2.plugin.ico");

				Image standard = new Icon(s, 32, 32).ToBitmap();

                IGoogleDesktopDisplayPluginHelper my_plugin_helper = this;
                my_plugin_helper.about_text = aboutStr;
                my_plugin_helper.SetIcons(ImageConverter.ImageToIpicture(sideways),
                                          ImageConverter.ImageToIpicture(standard));
                UpdateTitle();
            }
            catch (Exception e)
            {
                logException(e);
            }
        }

		private void UpdateTitle()
		{
			#region "update gadget title"
			title = pluginName;
			#endregion
		}


		/// <summary>
		/// Clears MessageItem but keeps ErrorItem, so an error survives a clear and is added back
		/// by the next ChangeItems.
		/// </summary>
		internal void Clear(IGoogleDesktopDisplayPluginHelper helper)
		{
			try
			{
				firstTime = true;
				itemRotate = 0;

				helper.RemoveAllContentItems();
				MessageItem = null;

			}
			catch (Exception e)
			{
				logException(e);
			}
		}


		internal void ClearAndAddFreshItems()
		{
			try
			{
				IGoogleDesktopDisplayPluginHelper my_plugin_helper = this;
				my_plugin_helper.SetFlags (0, GoogleDesktopDisplayContentFlags.DisplayPluginContentDimmed);
				// Fresh items start from the first entry of the page shown.
				CurrentIndex = CurrentPage.PageIndex * 5;

				Clear(my_plugin_helper);
				this.ChangeItems(false);
			}
			catch (Exception e)
			{
				logException(e);
			}
		}


		private void addPagingItem ()
		{
			PagingItem pagingItem = new PagingItem (this);
            IGoogleDesktopDisplayContentItemHelper itemHelper = pagingItem;
            itemHelper.flags = 0;
            itemHelper.layout = GoogleDesktopDisplayContentItemLayout.DisplayPluginContentItemLayoutCentered;
	         AddContentItem(pagingItem, GoogleDesktopContentItemDisplayOptions.GoogleDesktopContentItemOpenOnClick);

		}

		private void StartShowingContent()
		{
			try
			{
				ClearAndAddFreshItems();
			}
			catch (Exception e)
			{
				logException(e);
			}
		}

		private void StopShowingContent()
		{
		}

		// Use 'get' to return # of items currently being dispayed
		// Use 'set' to change # of items to be shown, refresh display
		public int MaxNumberOfItems
		{
			get { return max_content_items; }
			set 
			{ 
				max_content_items = value;
				isDirty = true; 
				ClearAndAddFreshItems();  
			}
		}

		// Use 'get' to return the index of first item currently being dispayed
		// Don't support 'set'
		public int get_itemStart()
		{
			return itemStart;
		}


		// Change the items being dispayed
		internal void ChangeItems(bool refreshOnly)
		{
			// Error and message items are added first; if either exists the card list is not drawn
			// at all.
			if (ErrorItem != null)
			{
				AddContentItem(ErrorItem, GoogleDesktopContentItemDisplayOptions.GoogleDesktopContentItemOpenOnClick);
			}
			if (MessageItem != null){
				AddContentItem(MessageItem, GoogleDesktopContentItemDisplayOptions.GoogleDesktopContentItemOpenOnClick);
			}

			if(MessageItem!=null || ErrorItem!=null){
				return;
			}

			if(CurrentPage == null){
				return;
			}
			
			try
			{
				addPagingItem();
				int temp;
				IGoogleDesktopDisplayPluginHelper  my_plugin_helper = this;
				if(firstTime)
				{
					temp = 1;
				}
				else
				{
					temp = 1;
				}
				firstTime = false;
				
				IGoogleDesktopDisplayContentItemHelper my_plugin_Item_helper;
				GoogleDesktopDisplayContentItemFlags layoutFlags;
				layoutFlags = (GoogleDesktopDisplayContentItemFlags)GoogleDesktopDisplayContentFlags.DisplayPluginNone;
				if(contentLayout == GoogleDesktopDisplayContentItemLayout.DisplayPluginContentItemLayoutCentered)
				{
					layoutFlags = (GoogleDesktopDisplayContentItemFlags)GoogleDesktopDisplayContentFlags.DisplayPluginContentItemCentered;
				}	
				
			
				GoogleDesktopContentItemDisplayOptions display_options;
				int end;
				

				end = 0;
				// Pages hold 5 entries, so the loop runs while CurrentIndex stays in
				// CurrentPage.PageIndex; for PageIndex 2 it covers indexes 10 to 14, stopping
				// early at the end of Elements. CurrentIndex is left on the first entry of the
				// next page.
				while (CurrentPage.PageIndex == CurrentIndex/5)//Index of the first element in the page
				{
					if(CurrentIndex>=CurrentPage.Elements.Count){
						break;
					}
					object elem = CurrentPage.Elements [CurrentIndex];

					if(elem is Page){

						MainContentItem cardItem = new MainContentItem(this);
						my_plugin_Item_helper = cardItem;
						my_plugin_Item_helper.flags = layoutFlags;
						my_plugin_Item_helper.layout = contentLayout;
						display_options = GoogleDesktopContentItemDisplayOptions.GoogleDesktopContentItemOpenOnClick;
						Page _page = (Page) elem;
						_page.ContentItem = cardItem;
						cardItem.CategoryDisplayed = _page;
						my_plugin_helper.AddContentItem(cardItem, display_options);
						CurrentIndex++;
						end++;
					}
				}
				// Only the first empty pass stays silent, such as the one made from the
				// constructor right after the download starts; every later empty pass reports that
				// the filters matched nothing.
				if(end==0){
					if(firstTimeChangeItemsCalled){
						firstTimeChangeItemsCalled = false;
					}else{
						CreateMessage("No cards match the specified filters");
						addPagingItem();
					}

				}else{
					addPagingItem();
				}

				if(!refreshOnly){
					// temp is 1 either way, so itemRotate cycles through 0..5 and wraps from 5 to
					// 0. A refresh-only pass leaves it unchanged.
					itemRotate = (itemRotate + temp) % itemRotateMax;
				}

				if (displaySite != null && displaySite.display_state == GoogleDesktopDisplayTileDisplayState.GoogleDesktopDisplayFlat)
				{
					UpdateTitle();
				}
			}

			catch (Exception e)
			{
				logException(e);
			}

        }




		internal static System.Drawing.Image DownloadImage(string imageUrl)
		{
			try
			{
				// Any failure, including a bad URL or an unreadable image, yields null rather than
				// an exception.
				System.Net.WebClient webClient = new System.Net.WebClient();
				// DownloadData closes the response, so later downloads are not held up waiting for
				// a free connection; the image keeps its own copy of the bytes.
				return Image.FromStream(new MemoryStream(webClient.DownloadData(imageUrl)));
			}
			catch
			{
				return null;
			}
		}



		public delegate void ImageDownload(Image img);

		internal static void DownloadImageAsync(Uri imageUrl, ImageDownload callBack)
		{
			System.Net.WebClient webClient = new System.Net.WebClient();
			webClient.OpenReadCompleted += new System.Net.OpenReadCompletedEventHandler(wc_OpenReadCompleted);
			// The callback travels as UserState and is cast back in wc_OpenReadCompleted; on error
			// or cancel it is never invoked.
			webClient.OpenReadAsync(imageUrl, callBack);
		}

		private static void wc_OpenReadCompleted(object sender, System.Net.OpenReadCompletedEventArgs e)
		{
			if (e.Cancelled || e.Error != null)
				return;

			try
			{
				System.Drawing.Image img = Image.FromStream(e.Result);
				e.Result.Close();
				((ImageDownload)e.UserState)(img);
			}
			catch
			{
			}
		}



		static Page currentPage = null;
		static int currentIndex = 0;
		internal static Page CurrentPage {
			get{
				return currentPage;
			}
			set{

				if (currentPage == null){
					currentPage = value;
				}
				else if (currentPage != value){
					currentPage = value;
				}
			}
		}

		static public int CurrentIndex { 
			get{ 
				return currentIndex;
			}
			set{ 
				currentIndex = value;
			}
		}

		static internal cards CardsDataset;

		/// <summary>
		/// Appends to page.Elements without clearing them, so callers clear first to avoid
		/// duplicate entries.
		/// </summary>
		static public void GetCards(Page page)

		{
			ErrorItem = null;

			cards.cRow[] foundRows;
			foundRows = Search.Find (page.SearchInfos, true);
			
			string orderString;
			if(page.SortField!=null && page.SortOrder != SortOrder.None){
				// Matches are copied into a fresh cDataTable because Select sorts within a single
				// table; the rows returned belong to that copy.
				cards.cDataTable sortedTable = new cards.cDataTable();

				foreach(cards.cRow foundRow in foundRows){
					sortedTable.Rows.Add(foundRow.ItemArray);
				}

				orderString = page.SortField + " " + (page.SortOrder == SortOrder.Ascending ? "ASC" : "DESC");
				foundRows = (cards.cRow[])sortedTable.Select("", orderString) ;
			}
			foreach(cards.cRow foundRow in foundRows)
			{
				Page card = new Page ();
				card.SetProperties (foundRow);
				page.Elements.Add (card);
			}

			// The timestamp goes on CurrentPage, which timerUpdateFeed_Tick compares, even when
			// page is a different Page.
			CurrentPage.UpdatedAtTicks = System.DateTime.Now.Ticks;

			ErrorItem = null;
			MessageItem = null;
		}

		internal void DownloadCards(){
			// The result fields are reset before the thread starts so the poll timer cannot act on
			// a previous download's result.
			cardsDownloadEnded = false;
			cardsDownloadMessage = null;
			cardsDownloadSuccess = false;

			downloadCards td = new downloadCards();
			td.Callback = new downloadCards.DownloadCardsCallback(downloadCardsCallback);

			System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(td.DownloadCardsData));
			// A background thread does not keep the process alive when the host exits.
			t.IsBackground = true;
			t.Name = "downCards";
			t.Start();

			timerPollDownload.Start();
		}

		private void timerUpdateFeed_Tick(object sender, EventArgs e) 
		{
			if (CurrentPage != null)
			{
				// check to see if its time to update the contents
				if (System.DateTime.Now.Ticks - CurrentPage.UpdatedAtTicks > 432000000000)
				{
					CurrentPage.Elements.Clear();
					GetCards(CurrentPage);
					ClearAndAddFreshItems();
				}
			}
		}

		/// <summary>
		/// Needs MainPlugin to be set. The page, the index, both items and the dataset are all
		/// reset before the download starts.
		/// </summary>
		static public void ResetEverything(){
			CurrentPage = new Page ();
			CurrentIndex = 0;

			ErrorItem = null;
			MessageItem = null;

			CardsDataset = new cards();

			MainPlugin.DownloadCards();
			MainPlugin.Clear(MainPlugin);

		}


		static private SamplePlugin mainPlugin;
		static public SamplePlugin MainPlugin { get { return mainPlugin; } }

		static public void CreateMessage (string message)
		{

		
			// Replaces any earlier message and redraws at once; the list stays hidden until Clear
			// or GetCards drops MessageItem.
			MessageItem = new MessageItem(message);
			IGoogleDesktopDisplayContentItemHelper baseItem = (IGoogleDesktopDisplayContentItemHelper)MessageItem;
			baseItem.flags = (GoogleDesktopDisplayContentItemFlags)GoogleDesktopDisplayContentFlags.DisplayPluginNoText;
			baseItem.layout = GoogleDesktopDisplayContentItemLayout.DisplayPluginContentItemLayoutCentered;
			MainPlugin.ChangeItems(false);
		}

		static public void CreateError (string message, bool isRealError)
		{
			ErrorItem = new ErrorItem(message, isRealError);
			IGoogleDesktopDisplayContentItemHelper baseItem = (IGoogleDesktopDisplayContentItemHelper)ErrorItem;
			// isRealError picks the flags: None for a real error, NoText otherwise, the same as a
			// plain message.
			if (isRealError){
				baseItem.flags = (GoogleDesktopDisplayContentItemFlags)GoogleDesktopDisplayContentFlags.DisplayPluginNone;
			}else{
				baseItem.flags = (GoogleDesktopDisplayContentItemFlags)GoogleDesktopDisplayContentFlags.DisplayPluginNoText;
			}
			baseItem.layout = GoogleDesktopDisplayContentItemLayout.DisplayPluginContentItemLayoutCentered;
			MainPlugin.ChangeItems(false);
		}

		internal static void logException(System.Exception e)
		{
		}

		internal static void SaveCurrentCategory()
		{
			// Only the search criteria are stored; InitNew reads them back from the same file.
			ArrayList searchInfos = CurrentPage.SearchInfos;
			byte[] arr = Serialization.SerializeObject(searchInfos);
			// A new user's application-data folder may not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(Settings.FileSettings));
			FileStream fs = new FileStream(Settings.FileSettings, FileMode.Create, FileAccess.Write);
			fs.Write(arr, 0, arr.Length);
			fs.Close();
		}

		#region IPersist Implementation
		// Tile data has changed.  This method can simply return S_OK since the plugin
		// maintains the data that needs serializing.  It is important to update the
		// "isDirty" flag accordingly in relevant methods.
		public void GetClassID(out Guid classId)
		{
			classId = new Guid();
		}


		// Tile is asking for tile data.
		public ulong GetSizeMax()
		{
			return 0;
		}

		// Tile is asking whether the plugin needs to save any data
		public uint IsDirty()
		{
			// If we don't know about it or it hasn't changed since saving, it's clean: S_FALSE.
			if (!isDirty) return 1;
			// Still here, so yes we're dirty: S_OK.
			return 0;
		}

		// Tile has been created for a new gadget
		public void InitNew()
		{			
			Initialize();
			ErrorItem = null;
			MessageItem = null;
			try
			{
	            // With a settings file the saved criteria become the current page; without one an
	            // empty page and a prompt to choose preferences are shown. Either way paging
	            // restarts at index 0.
	            if (File.Exists (Settings.FileSettings)){
					FileStream fs = new FileStream(Settings.FileSettings, FileMode.Open, FileAccess.Read);
					byte [] arr = new byte [fs.Length];
		            fs.Read(arr, 0, arr.Length);
					fs.Close();
					Page _page = new Page ();
					
					_page.SearchInfos = (ArrayList)Serialization.DeserializeObject(arr, 0, arr.Length);
					CurrentPage = _page;
				}else{
					//list of searchInfos to an empty page
					Page _page = new Page ();
					
					CurrentPage = _page;
					CreateMessage ("This gadget does not know your preferences for finding cards, please click on 'Select' and store them now.");
					addPagingItem();
				}
				CurrentIndex = 0;
				
			}
			catch (Exception e)
			{
				logException(e);
			}
  	    }

		// Tile has been asked to load data in to memory
		public void Load(System.Runtime.InteropServices.UCOMIStream stm)
		{
			
			// Reads at most 1000 bytes; Save writes 8: an Int32 version, then the Int32 itemStart.
			// On a version mismatch itemStart keeps its current value.
			byte[] buf = new byte[1000];
			stm.Read(buf, buf.Length, IntPtr.Zero);
			MemoryStream ms = new MemoryStream(buf);
			BinaryReader br = new BinaryReader(ms);
			int version = br.ReadInt32();
			if (version == dataVersion)
			{
				itemStart = br.ReadInt32();
			}
			else
			{
				MessageBox.Show("Invalid data version, using default values");
			}
			Initialize();
		}

		// Plugin needs to save some data.  Write it in
		// binary format to the tile data stream.
		public void Save(System.Runtime.InteropServices.UCOMIStream stm, bool clearDirty)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			// Field order must match Load: version first, then itemStart.
			bw.Write(dataVersion);
			bw.Write(itemStart);
			bw.Flush();

			byte[] arr = ms.ToArray();
			stm.Write(arr, arr.Length, IntPtr.Zero);

			if (clearDirty) isDirty = false;
		}

		// This is called when the Google Desktop Display is connecting
		// to the plugin for communication through the IGoogleDesktopDisplaySite
		// interface.  This includes things like the display state, plugin window
		// handler, whether the display is downloading something, if the display
		// target, etc.  Must keep this interface to communicate with the Display.
		public void SetSite(object site)
		{
			displaySite = (IGoogleDesktopDisplaySite)site;
			if (displaySite != null)
			{
			}
		}
		public void GetPageContainer(ref Guid riid, out object site)
		{
			site = displaySite;
		}


		// not needed for sidebar or display, but we are required to
		// implement these methods because our interface
		// inherits IGoogleDesktopDisplayPluginHandler and IPersistStreamInit
		public string GetItemData(object item)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public string GetItemText(object item)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public void OnDisplayTargetChange(GoogleDesktopDisplayTarget display_target)
		{
			this.display_target = display_target;
			throw new Exception("The method or operation is not implemented.");
		}
		public void OnReceiveTalkMessage(object talk_friend, string data)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion

		#region COM Registration
		// We should not need to edit this section of code unless we're
		// changing the name of our plugin or something. 
		[ComRegisterFunction]
		public static void RegisterFunction(Type t)
		{
			try
			{
				//add in the nessessary Registry values
				string KeyName = @"CLSID\";
				RegistryKey regKey;
				// The CLSID key uses the class Guid attribute while the Google Desktop
				// registration uses controlGuid, so the two must stay the same GUID.
				KeyName = KeyName + t.GUID.ToString("B");
				regKey = Registry.ClassesRoot.CreateSubKey(KeyName);
				try
				{
					RegistryKey subKey = regKey.CreateSubKey("Control");
					subKey.Close();
					RegistryKey elKey = regKey.CreateSubKey("MiscStatus");
					elKey.SetValue("", "131457"); elKey.Close();
					RegistryKey inprock = regKey.CreateSubKey("Control");
					inprock.Close();
					regKey.SetValue("", pluginName);
					RegistryKey desc = regKey.CreateSubKey("Description");
					desc.SetValue("", pluginDesc);
					desc.Close();
				}
				finally
				{
					regKey.Close();
				}

				//register the plugin
				GoogleDesktopRegistrarClass gdr = new GoogleDesktopRegistrarClass();
				object[] metadata = new object[] { "Title", pluginName, "Description", pluginDescShort, "Icon", "" };
				
				// Only COMException is turned into a message below; any other exception propagates
				// to the caller of RegisterFunction.
				gdr.StartComponentRegistration(controlGuid, metadata);

				IGoogleDesktopRegisterDisplayPlugin plugins = (IGoogleDesktopRegisterDisplayPlugin)gdr.GetRegistrationInterface("GoogleDesktop.DisplayPluginRegistration");
				plugins.RegisterPlugin(controlGuid, false);

				gdr.FinishComponentRegistration();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// ErrorCode is a signed int, so it is cast to uint to compare with these hex
				// HRESULT constants.
				switch((uint)e.ErrorCode)
				{
					case 0x80004005:
						MessageBox.Show("Can't register plugin: you need to click on 'Yes' to install it\r\nPlease run again the installer.");
						break;
					case 0x80040006:
						MessageBox.Show("Can't register plugin: it is alreay installed.");
						break;
					case 0x80040154:
						MessageBox.Show("Can't register plugin: are you sure Google Desktop is installed on this System?");
						break;
					default:
						MessageBox.Show(e.ErrorCode + "Exception thrown during registration. Description:\r\n" + e.ToString());
						break;
				}
			}
		}

		// We should not need to edit this section of code unless we're
		// changing the name of our plugin or something. 
		[ComUnregisterFunction]
		public static void UnregisterFunction(Type t)
		{
			try
			{
				GoogleDesktopRegistrarClass gdr = new GoogleDesktopRegistrarClass();
				gdr.UnregisterComponent(controlGuid);
			}
			catch (ArgumentException)
			{
			}
			catch (COMException exCOM)
			{	//Exceptions undocumented by Google:
				switch((uint)exCOM.ErrorCode)
				{
					case 0x80040154:
						MessageBox.Show("Can't unregister plugin: Are you sure Google Desktop is installed on this System?");
						break;
					default:
						MessageBox.Show("Exception thrown while unregistering. Description:\r\n" + exCOM.Message);
						break;
				}
			}
		}
		#endregion

		#region ISpecifyPropertyPages Members

		// Ahh this terribly undocumented PropertPage inteface.  From what I can
		// tell we might need this GetPages to show in the Gadget's Properties.
		// The Options fly-out menu shows when selecting Properties, I'm not sure
		// how this works.  GetPages seems to specify the order of the property tabs.
		public void GetPages(ref CAUUID pPages)
		{
			// Not sure how this works and
			// interprets this GUID.  See: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/com/html/d83bd287-88e7-4d38-9f2c-b37a25bc22da.asp
			Guid[] guids = new Guid[1];
			// A single property page, MainPropertyPage, is offered.
			guids[0] = typeof(MainPropertyPage).GUID;
			pPages.SetPages(guids);
		}
		#endregion

		#region IGoogleDesktopDisplayPluginHandler Members


		public void OnCommand(GoogleDesktopDisplayPluginCommand command)
		{
			if (command == GoogleDesktopDisplayPluginCommand.DisplayPluginCmdDelete)
				throw new Exception("The method or operation is not implemented.");
		}
        #endregion


		public void OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState displayState)
		{
			// The title is refreshed only for the flat and expanded normal states.
			if (displayState == GoogleDesktopDisplayTileDisplayState.GoogleDesktopDisplayFlat
			    || displayState == GoogleDesktopDisplayTileDisplayState.GoogleDesktopDisplayExpandedNormal
				)
			{
				UpdateTitle();
			}
		}
	}
}
