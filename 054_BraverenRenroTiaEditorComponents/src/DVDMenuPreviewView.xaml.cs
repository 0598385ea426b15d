/*
 * Shows the DVD menu preview, built on the generic preview view and its generic preview control.
 * After the base children are created, it asks the model-view manager for an inlay view and a
 * transport view keyed "DVDInlay" and "DVDMenuTransport" and attaches whichever it gets. Its
 * overridden flags show the DVD menu parts and the menu button and hide the time control and the
 * full-screen button. A source counts as selected once an asset is loaded, and that change is
 * re-raised when the model reports IsAssetLoaded. Setting IsFloat to true opens an undocked float
 * window.
 */
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDMenuPreviewView : GenericPreviewView
    {
        private string _nothingString;

        public DVDMenuPreviewView() 
        {
            _userControl = new GenericPreviewControl();
        }

        public override string ViewName
        {
            get { return "DVDPreviewView"; }
        }

        /// <summary>
        /// Base children are created first; each nested view is optional and is attached and stored
        /// only when the manager returns one for its hint.
        /// </summary>
        public override void CreateChildViews()
        {
            base.CreateChildViews();

            DVDMenuPreviewModel model = Model as DVDMenuPreviewModel;
            IView inlayView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Expert, "DVDInlay"));
            if (inlayView != null)
            {
                AddNestedView(inlayView);
                this.InlayView = inlayView;
            }
            IView transportView = ModelViewManager.GetView(model, new MvViewHint(MvExpertLevel.Expert, "DVDMenuTransport"));
            if (transportView != null)
            {
                AddNestedView(transportView);
                this.TransportView = transportView;
            }
        }

        /// <summary>
        /// IsSourceSelected is derived from the asset-loaded state, so the model's IsAssetLoaded
        /// change is forwarded for bindings on this view to re-read.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsAssetLoaded")
                OnPropertyChanged("IsSourceSelected");
        }

        public override bool IsDvdMenuPartsVisible
        {
            get
            {
                return true;
            }
        }

        public override bool HideFullScreenButton
        {
            get
            {
                return true;
            }
        }

        public override bool IsTimeControlVisible
        {
            get
            {
                return false;
            }
        }

        public override bool IsMenuButtonVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The translated message is looked up once and cached; if the lookup gives null or empty,
        /// it is retried on the next read.
        /// </summary>
        public override string NothingSelectedMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_nothingString))
                {
                    _nothingString = StringTranslator.GetString("DVD.Preview.DVDMenuPreviewNoMenus");
                }
                return _nothingString;
            }
        }

        public override bool IsSourceSelected
        {
            get
            {
                return GenericPreviewModel.IsAssetLoaded;
            }
        }

        /// <summary>
        /// Reads go to the base, while writes set the backing field directly between changing and
        /// changed notifications. Only the switch to true opens the undock window; switching to
        /// false just notifies.
        /// </summary>
        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            set
            {
                if (_isFloatMode != value)
                {
                    OnPropertyChanging("IsFloat");
                    _isFloatMode = value;
                    if (_isFloatMode)
                    {
                        Util.FloatWindow.FloatWindow.OpenUndockWindow(this, null);
                    }

                    OnPropertyChanged("IsFloat");
                }
            }
        }

        /// <summary>
        /// The title is always the translated tab name, and assignments are ignored.
        /// </summary>
        public override string FloatTitle
        {
            get
            {
                return StringTranslator.GetString("MNS.DVDEditor.Preview.Menu.TabDisplayName");
            }
            set
            {
            }
        }
    }
}
