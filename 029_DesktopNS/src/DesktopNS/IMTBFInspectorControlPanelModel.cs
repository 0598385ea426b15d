/*
 * Declares a public interface with three read-write string properties for app starts, app crashes
 * and app work time.
 */
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Xml.Serialization;

namespace DesktopNS
{
    public interface IMTBFInspectorControlPanelModel : IPublicInterface
	{
		string MTBF_AppStarts { get; set; }
		string MTBF_AppCrashes { get; set; }
		string MTBF_AppWorkTime { get; set; }
	}
}
