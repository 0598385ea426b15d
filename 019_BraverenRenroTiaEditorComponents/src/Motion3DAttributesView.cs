/*
 * Presents a Motion3DAttributesModel through Motion3DAttributesControl, which receives this view
 * as its DataContext, so the control's bindings read the expander flags and the Divisions list.
 * Divisions holds four translated entries whose indexes map to Motion3DSelectType values. Choosing
 * an entry writes the model, and a Motion3DSelectType change reported by the model moves the
 * selection back to match. Shutdown detaches the control and drops it.
 */
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class Motion3DAttributesView : View, IPublicInterface
    {
        Motion3DAttributesControl _UserControl;
        public Motion3DAttributesView(IModel model)
            : base()
        {
            _UserControl = new Motion3DAttributesControl();
            _UserControl.DataContext = this;

            // The index order 0 Letters, 1 Word, 2 Line, 3 Layer must match both switch statements
            // below.
            _divisions = new ValuePropertyItemList("Division", "Division", true, true, true, null, null);
            _divisions.Value.ItemList.Add(StringTranslator.GetString("TitleEditorComponents.Letters"));
            _divisions.Value.ItemList.Add(StringTranslator.GetString("TitleEditorComponents.Word"));
            _divisions.Value.ItemList.Add(StringTranslator.GetString("TitleEditorComponents.Line"));
            _divisions.Value.ItemList.Add(StringTranslator.GetString("TitleEditorComponents.Layer"));
            _divisions.ChangeEvent += new ValuePropertyBase.ChangeEventHandler(On_divisions_ChangeEvent);
        }

        /// <summary>
        /// Maps the selected index to a select type; any index outside 0 to 3, such as -1, returns
        /// without touching the model. Setting the model property sends the select-type command for
        /// the current layer.
        /// </summary>
        private void On_divisions_ChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName == "SelectedItem" && sender == _divisions)
            {
                Motion3DSelectType Seltype = Motion3DSelectType.Layer;
                switch (_divisions.SelectedItem)
                {
                    case 0: Seltype = Motion3DSelectType.Letter; break;
                    case 1: Seltype = Motion3DSelectType.Word; break;
                    case 2: Seltype = Motion3DSelectType.Line; break;
                    case 3: Seltype = Motion3DSelectType.Layer; break;
                    default: return;
                }
                (Model as Motion3DAttributesModel).Motion3DSelectType = Seltype;
            }
        }

        /// <summary>
        /// Mirrors the model into the list; for example, Word selects index 1. A value with no
        /// case, such as None, leaves the selection unchanged. If setting SelectedItem raises the
        /// list's change event, the same value is written back and the model ignores it as
        /// unchanged.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "Motion3DSelectType")
            {
               Motion3DAttributesModel model =  Model as Motion3DAttributesModel;
               if (model == null) return;
               switch (model.Motion3DSelectType)
               {
                   case Motion3DSelectType.Layer: _divisions.SelectedItem = 3; break;
                   case Motion3DSelectType.Line: _divisions.SelectedItem = 2; break;
                   case Motion3DSelectType.Letter: _divisions.SelectedItem = 0; break;
                   case Motion3DSelectType.Word: _divisions.SelectedItem = 1; break;
               }
            }
        }

        /// <summary>
        /// Bindings and the DataContext are cleared before the reference is dropped; UIElement
        /// returns null afterwards.
        /// </summary>
        public override void Shutdown()
        {
            BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;
            base.Shutdown();
        }

        #region Motion3DAttributesView

        #region Expanded Property
        #region IsPresetExpanded
        /// <summary>
        /// Each expander flag starts as true and raises PropertyChanged on every set, even when the
        /// value does not change.
        /// </summary>
        public bool IsPresetExpanded
        {
            get { return this._isPresetExpanded; }
            set
            {
                this._isPresetExpanded = value;
                OnPropertyChanged("IsPresetExpanded");
            }
        }
        private bool _isPresetExpanded = true;

        #endregion IsPresetExpanded

        #region IsMotionsExpanded
        public bool IsMotionsExpanded
        {
            get { return this._isMotionsExpanded; }
            set
            {
                this._isMotionsExpanded = value;
                OnPropertyChanged("IsMotionsExpanded");
            }
        }
        private bool _isMotionsExpanded = true;

        #endregion IsMotionsExpanded

        #region IsInMotionExpanded
        public bool IsInMotionExpanded
        {
            get { return this._isInMotionExpanded; }
            set
            {
                this._isInMotionExpanded = value;
                OnPropertyChanged("IsInMotionExpanded");
            }
        }
        private bool _isInMotionExpanded = true;

        #endregion IsInMotionExpanded

        #region IsOutMotionExpanded
        public bool IsOutMotionExpanded
        {
            get { return this._isOutMotionExpanded; }
            set
            {
                this._isOutMotionExpanded = value;
                OnPropertyChanged("IsOutMotionExpanded");
            }
        }
        private bool _isOutMotionExpanded = true;

        #endregion IsOutMotionExpanded
        #endregion Expanded Property

        #region  DetailName
        public string Description
        {
            get { return "Motion 3D Attributes View"; }
        }
        #endregion  DetailName

        public override string ViewName
        {
            get { return "Motion3DAttributes"; }
        }

        #region UIElement
        public override System.Windows.FrameworkElement UIElement
        {
            get
            {
                return this._UserControl;
            }
        }
        #endregion UIElement

        ValuePropertyItemList _divisions;
        public ValuePropertyItemList Divisions { get { return _divisions; } }

        #endregion Motion3DAttributesView
    }
}
