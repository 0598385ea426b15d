/*
 * Wraps a PanoramaPreviewControl as the view for a model. Setting Model also makes that model the
 * control's DataContext. Model property changes are turned into view notifications or control
 * refreshes: IsDualMode re-raises IsDualModeButtonVisible, IsAssetLoaded re-raises
 * IsSourceSelected, and TimeFreezes makes the control rebuild its freeze markers. ViewName reports
 * the runtime type name. A per-instance cache maps asset type names to a localized "cannot
 * preview" message.
 */
using System.Collections.Generic;
using System.Text;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class PanoramaPrevieView : View, IPanoramaPreviewView
	{
		protected PanoramaPreviewControl userControl;

		public PanoramaPrevieView()
		{
			userControl = new PanoramaPreviewControl();
		}

        /// <summary>
        /// Runs the base handler first, then maps the changed model property to its dependent view
        /// property or control refresh; any other property name is ignored.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    OnPropertyChanged("IsDualModeButtonVisible");
                    break;
                case "IsAssetLoaded":
                    OnPropertyChanged("IsSourceSelected");
                    break;
                case "TimeFreezes":
                    userControl.RefreshTimeFreezes();
                    break;

                default:
                    break;
            }
        }


		#region IView Members

		public override string ViewName
		{
			get { return this.GetType().ToString(); }
		}

		#endregion

		#region View Members

		public override void CreateChildViews()
		{
			base.CreateChildViews();
		}

		#endregion

		#region ISubView Members

		public override System.Windows.FrameworkElement UIElement
		{
			get { return userControl; }
		}

		#endregion

		#region IView Members

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                base.Model = value;
                // Reads back through the getter, which returns base.Model, so the control binds to
                // whatever the base now holds.
                userControl.DataContext = this.Model;
            }
        }
        #endregion

        #region Source select Methods
        private string _cannotPreviewGenericString;
        private Dictionary<string, string> _cannotPreviewStringsMap = new Dictionary<string, string>();

        /// <summary>
        /// Builds the localization key by appending the type name to a fixed prefix and falls back
        /// to _cannotPreviewGenericString when no such string exists. Either result is cached, so
        /// each type name reaches the localization helper at most once per view instance.
        /// </summary>
        private string GetCannotPreviewMessageFromDB(string DBAssetTypeName) {
            if (_cannotPreviewStringsMap.ContainsKey(DBAssetTypeName)) {
                return _cannotPreviewStringsMap[DBAssetTypeName];
            }
            string result = _cannotPreviewGenericString;
            if (Braveren.LocalizationTools.LocalizationHelper.ContainsString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble_" + DBAssetTypeName))
            {
                result = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble_" + DBAssetTypeName);
            }
            _cannotPreviewStringsMap[DBAssetTypeName] = result;
            return _cannotPreviewStringsMap[DBAssetTypeName];
        }
        #endregion
    }
}
