// Stand-in for Google Desktop's interop assemblies (Interop.GoogleDesktopDisplay and
// Interop.GoogleDesktopAPI2), which can't be had here. It holds only the members the gadget calls:
// the helpers keep what the plugin hands them for the host stand-in, and the registrar records
// registrations in the registry (Mono keeps it in files).
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Interop.GoogleDesktopDisplay
{
    public enum GoogleDesktopDisplayPluginFlags { }

    [Flags]
    public enum GoogleDesktopDisplayContentFlags
    {
        DisplayPluginNone = 0,
        DisplayPluginContentDimmed = 1,
        DisplayPluginNoText = 2,
        DisplayPluginContentItemCentered = 4
    }

    [Flags]
    public enum GoogleDesktopDisplayContentItemFlags { }

    public enum GoogleDesktopDisplayContentItemLayout
    {
        DisplayPluginContentItemLayoutCentered
    }

    [Flags]
    public enum GoogleDesktopContentItemDisplayOptions
    {
        GoogleDesktopContentItemOpenOnClick = 1
    }

    public enum GoogleDesktopDisplayTarget { }

    public enum GoogleDesktopDisplayTileDisplayState
    {
        GoogleDesktopDisplayFlat,
        GoogleDesktopDisplayExpandedNormal
    }

    public enum GoogleDesktopDisplayPluginCommand
    {
        DisplayPluginCmdDelete
    }

    [Flags]
    public enum GoogleDesktopDisplayDetailsViewFlags
    {
        DisplayPluginDetailsViewNone = 0,
        GDDISPLAY_DETAILS_VIEW_FLAG_OPEN_ITEM = 1
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public interface IGoogleDesktopDisplaySite
    {
        GoogleDesktopDisplayTileDisplayState display_state { get; }
    }

    public interface IGoogleDesktopDisplayPluginHandler2
    {
        void OnCommand(GoogleDesktopDisplayPluginCommand command);
        void OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState displayState);
    }

    public interface IGoogleDesktopDisplayContentItemHandler
    {
        void OpenItem();
        bool OnDetailsView(out string title, out GoogleDesktopDisplayDetailsViewFlags flags, out object detailsControl);
        void ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags flags);
        void DrawItem(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds);
        int GetHeight(GoogleDesktopDisplayTarget displayTarget, int dc, int width);
        void ToggleItemPinnedState();
        bool OnRemoveItem();
        void GetIsTooltipRequired(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds, out bool isRequired);
    }

    public interface IGoogleDesktopDisplayPluginHelper
    {
        string title { get; set; }
        string about_text { get; set; }
        int max_content_items { get; set; }
        void SetFlags(GoogleDesktopDisplayPluginFlags pluginFlags, GoogleDesktopDisplayContentFlags contentFlags);
        void SetIcons(object sidewaysIcon, object standardIcon);
        void AddContentItem(object item, GoogleDesktopContentItemDisplayOptions options);
        void RemoveAllContentItems();
    }

    public interface IGoogleDesktopDisplayContentItemHelper
    {
        GoogleDesktopDisplayContentItemFlags flags { get; set; }
        GoogleDesktopDisplayContentItemLayout layout { get; set; }
    }

    public class GoogleDesktopDisplayPluginHelperClass : IGoogleDesktopDisplayPluginHelper
    {
        private ArrayList contentItems = new ArrayList();
        private ArrayList displayOptions = new ArrayList();

        public virtual string title { get; set; }
        public virtual string about_text { get; set; }
        public virtual int max_content_items { get; set; }
        public GoogleDesktopDisplayPluginFlags PluginFlags { get; private set; }
        public GoogleDesktopDisplayContentFlags ContentFlags { get; private set; }
        public object SidewaysIcon { get; private set; }
        public object StandardIcon { get; private set; }

        /// <summary>Raised whenever the list of content items changes.</summary>
        public event EventHandler ContentItemsChanged;

        public object[] ContentItems { get { return contentItems.ToArray(); } }

        public GoogleDesktopContentItemDisplayOptions GetDisplayOptions(int index)
        {
            return (GoogleDesktopContentItemDisplayOptions)displayOptions[index];
        }

        public virtual void SetFlags(GoogleDesktopDisplayPluginFlags pluginFlags, GoogleDesktopDisplayContentFlags contentFlags)
        {
            PluginFlags = pluginFlags;
            ContentFlags = contentFlags;
        }

        public virtual void SetIcons(object sidewaysIcon, object standardIcon)
        {
            SidewaysIcon = sidewaysIcon;
            StandardIcon = standardIcon;
        }

        public virtual void AddContentItem(object item, GoogleDesktopContentItemDisplayOptions options)
        {
            contentItems.Add(item);
            displayOptions.Add(options);
            OnContentItemsChanged();
        }

        public virtual void RemoveAllContentItems()
        {
            contentItems.Clear();
            displayOptions.Clear();
            OnContentItemsChanged();
        }

        private void OnContentItemsChanged()
        {
            if (ContentItemsChanged != null)
            {
                ContentItemsChanged(this, EventArgs.Empty);
            }
        }
    }

    public class GoogleDesktopDisplayContentItemHelperClass : IGoogleDesktopDisplayContentItemHelper
    {
        public virtual GoogleDesktopDisplayContentItemFlags flags { get; set; }
        public virtual GoogleDesktopDisplayContentItemLayout layout { get; set; }
        public virtual string tooltip { get; set; }
    }

    public class GoogleDesktopDisplayDetailsViewHelperClass
    {
    }
}

namespace Interop.GoogleDesktopAPI2
{
    public interface IGoogleDesktopRegisterDisplayPlugin
    {
        void RegisterPlugin(string pluginClassId, bool requestSizeChange);
    }

    /// <summary>
    /// Keeps registrations under HKEY_CURRENT_USER\Software\GoogleDesktopStandIn\Components\{guid}.
    /// </summary>
    public class GoogleDesktopRegistrarClass : IGoogleDesktopRegisterDisplayPlugin
    {
        internal const string ComponentsKey = @"Software\GoogleDesktopStandIn\Components";
        private const int E_ALREADY_REGISTERED = unchecked((int)0x80040006);

        private string componentGuid;
        private object[] metadata;
        private bool displayPlugin;

        public void StartComponentRegistration(string componentGuid, object metadata)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ComponentsKey + @"\" + componentGuid))
            {
                if (key != null)
                {
                    throw new COMException("The component is already registered.", E_ALREADY_REGISTERED);
                }
            }
            this.componentGuid = componentGuid;
            this.metadata = (object[])metadata;
            displayPlugin = false;
        }

        public object GetRegistrationInterface(string registrationType)
        {
            if (componentGuid == null || registrationType != "GoogleDesktop.DisplayPluginRegistration")
            {
                throw new ArgumentException("Unknown registration interface: " + registrationType);
            }
            return this;
        }

        public void RegisterPlugin(string pluginClassId, bool requestSizeChange)
        {
            if (pluginClassId != componentGuid)
            {
                throw new ArgumentException("No registration started for " + pluginClassId);
            }
            displayPlugin = true;
        }

        public void FinishComponentRegistration()
        {
            if (componentGuid == null)
            {
                throw new InvalidOperationException("No registration started.");
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ComponentsKey + @"\" + componentGuid))
            {
                // metadata holds name/value pairs: "Title", title, "Description", description, ...
                for (int i = 0; i + 1 < metadata.Length; i += 2)
                {
                    key.SetValue((string)metadata[i], metadata[i + 1] == null ? "" : metadata[i + 1].ToString());
                }
                key.SetValue("DisplayPlugin", displayPlugin ? 1 : 0);
            }
            componentGuid = null;
        }

        public void UnregisterComponent(string componentGuid)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ComponentsKey + @"\" + componentGuid))
            {
                if (key == null)
                {
                    throw new ArgumentException("The component is not registered: " + componentGuid);
                }
            }
            Registry.CurrentUser.DeleteSubKeyTree(ComponentsKey + @"\" + componentGuid);
        }
    }
}
