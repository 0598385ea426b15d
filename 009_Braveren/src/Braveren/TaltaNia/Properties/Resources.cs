using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace Braveren.TaltaNia.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("Braveren.TaltaNia.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap Bitmap_A => (Bitmap)ResourceManager.GetObject("Bitmap_A", resourceCulture);

        internal static Bitmap Bitmap_Audio => (Bitmap)ResourceManager.GetObject("Bitmap_Audio", resourceCulture);

        internal static Bitmap Bitmap_B => (Bitmap)ResourceManager.GetObject("Bitmap_B", resourceCulture);

        internal static Bitmap Bitmap_Unavailable => (Bitmap)ResourceManager.GetObject("Bitmap_Unavailable", resourceCulture);

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private protected Resources()
        {
        }
    }
}
