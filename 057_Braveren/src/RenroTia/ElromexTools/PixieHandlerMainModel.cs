/*
 * Holds an observable list of reported entries, each a report type plus the string form of a
 * value, for a bound view to display.
 */
using System.Collections.ObjectModel;
using Braveren.AppFramework.WPF;
namespace Braveren.RenroTia.ElromexTools
{
    public class PixieHandlerMainModel : Model
    {
        public class PixieEntry
        {
            public PixieReportType Type { get; set; }
            public string Value { get; set; }
        }
        private ObservableCollection<PixieEntry> _PixieList = new ObservableCollection<PixieEntry>();
        public ObservableCollection<PixieEntry> PixieList
        {
            get { return _PixieList; }
        }
        public void Report (PixieReportType type,object value)
        {
            PixieEntry nE=new PixieEntry();
            nE.Type = type;
            // ToString is called on the value, so a null value makes Report throw before anything
            // is added to the list.
            nE.Value = value.ToString ();
            PixieList.Add (nE);
            // Raised after each add so bindings to the property itself refresh as well as those to
            // the collection.
            OnPropertyChanged("PixieList");
        }
    }
}
