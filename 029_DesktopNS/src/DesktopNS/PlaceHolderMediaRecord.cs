/*
 * Minimal IPlaceHolderMediaRecord with a fixed description and a settable info object;
 * DesktopRegistration.Init publishes one instance.
 */
using Braveren.AppFramework;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;

namespace DesktopNS
{
    public class PlaceHolderMediaRecord : IPlaceHolderMediaRecord
    {
        public string Description => "PlaceHolderMediaRecord";
        public object PlaceHolderRecordInfo { get; set; }
    }
}
