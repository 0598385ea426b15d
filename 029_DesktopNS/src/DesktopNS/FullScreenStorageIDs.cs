/*
 * Monitor numbers 1 to 4 sit below 256 and 512, which use separate bits.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;

namespace DesktopNS
{
	internal enum FullScreenStorageIDs
	{
		Unknown = 0,
		SameAsApp = 256,
		OtherThanApp = 512,
		MainMonitor=1,
		SecondMonitor=2,
		ThirdMonitor=3,
		FourthMonitor=4
	} ;
}
