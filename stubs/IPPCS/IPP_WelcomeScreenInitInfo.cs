// Stand-in for the in-product purchase adapter's welcome window settings.
using System;

namespace IPPCS
{
    public class IPP_WelcomeScreenInitInfo
    {
        public string selection_info;
        public bool pirate;
        public IPP_LICENSE_TYPE license_type;
        public string edition;
        public bool display_catalog_only;
        public bool show_on_startup;
        public IntPtr callback_context;
        public string offline_url;
        public WelcomeCallback welcome_callback;
        public bool expired;
        public ushort major_version;
        public ushort minor_version;
    }
}
