/*
 * Provides the view-model for one entry in a layered tree of titler objects, and a multi-value
 * converter that chooses corner radii so grouped entries look joined. HierarchicalLayer holds each
 * layer's state: id, name, timing, motion flags and motion names. Its setters raise
 * PropertyChanged, including for derived values such as Duration. Five ModelCommands pass
 * deletions and visibility toggles to the owning LayerListModel, keyed by ID. The delete commands
 * are enabled from IsSelected and the Has*Motion flags, whose setters requery them. A layer built
 * with a model follows its selection model's CurrentItem, and Shutdown removes that subscription.
 */
using System;
using System.Text;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using System.Globalization;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Computes a CornerRadius from four bound values: a parent flag, a child flag, the group layer
    /// and an entry ID. A parent's entries are squared except the last, which closes the group at
    /// the bottom. A child entry is rounded at the top, and an entry that is neither is rounded all
    /// round.
    /// </summary>
    public class GroupShadowCornerConverter : System.Windows.Data.IMultiValueConverter
    {

        public GroupShadowCornerConverter()
        {
        }

        /// <summary>
        ///  Convert a set of layer values into a corner radius
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // WPF passes UnsetValue while a binding has not resolved yet. The entry then stays
            // square instead of failing on the casts below.
            if (values[0] == System.Windows.DependencyProperty.UnsetValue)
                return new CornerRadius(0);
            if (values[2] == System.Windows.DependencyProperty.UnsetValue)
                return new CornerRadius(0);

            // The parent flag is tested before the child flag, so an entry with both flags set
            // takes the parent branch.
            if ((bool)values[0] )
            {
                // this is parent - set the bottom corners to be rounded
                HierarchicalLayer layer = (HierarchicalLayer)values[2];
                if (layer == null)
                    return new CornerRadius(0);
                
                int id = (int)values[3];
                // Only the entry whose ID matches the group's last child gets rounded bottom
                // corners. With three children, only the entry matching Children[2] gets (0, 0, 3,
                // 3). An empty Children list makes GetChild(-1) return null, and the entry then
                // keeps square corners.
                HierarchicalLayer lastChild = layer.GetChild(layer.Children.Count - 1);
                if (lastChild != null && id == lastChild.ID)
                {
                    return new CornerRadius(0, 0, 3, 3);
                }
                return new CornerRadius(0);

            }
            else if((bool)values[1])
            {
                // this is child, so set the top corners to be rounded
                return new CornerRadius(3, 3, 0, 0);
            }

            // if neither parent nor child, then just round off all corners
            return new CornerRadius(3);
        }

        /// <summary>
        /// Only binding from source to target is supported, so any attempt to write back throws.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Tree node view-model for one titler layer. Values that depend on the object type are read
    /// live from the model's Adapter by ID rather than stored.
    /// </summary>
    public class HierarchicalLayer : TreeNode
	{
		/// <summary>
		/// This constructor never subscribes to the selection model. The commands are built as in
		/// the other constructor, so IsSelected and the Has*Motion flags can requery them.
		/// </summary>
		public HierarchicalLayer()
		{
            _ToggleLayerVisibilityCommand = new ModelCommand(ToggleLayerVisibilityExec);
            _DeleteOpenMotionCommand = new ModelCommand(DeleteOpenMotionExec, DeleteOpenMotionCanExec);
            _DeleteBodyMotionCommand = new ModelCommand(DeleteBodyMotionExec, DeleteBodyMotionCanExec);
            _DeleteCloseMotionCommand = new ModelCommand(DeleteCloseMotionExec, DeleteCloseMotionCanExec);
            _DeleteAllMotionsCommand = new ModelCommand(DeleteAllMotionsCommandExec, DeleteAllMotionsCommandCanExec);
		}

        /// <summary>
        /// A null model is accepted. The layer then keeps the English motion headers set on the
        /// fields, and the commands that need the model do nothing.
        /// </summary>
        public HierarchicalLayer(LayerListModel Model)
        {
            if (Model != null)
            {
                _myModel = Model;
                if (Model.LayerSelectionModel != null)
                {
                    // The selection model is shared by all layers of the list, so each layer
                    // listens for CurrentItem changes to keep its own IsCurrentItem binding
                    // current.
                    Model.LayerSelectionModel.PropertyChanged += new PropertyChangedEventHandler(OnSelectionModelPropertyChanged);
                }
            }

            _ToggleLayerVisibilityCommand = new ModelCommand(ToggleLayerVisibilityExec);

            _DeleteOpenMotionCommand = new ModelCommand(DeleteOpenMotionExec, DeleteOpenMotionCanExec);
            _DeleteBodyMotionCommand = new ModelCommand(DeleteBodyMotionExec, DeleteBodyMotionCanExec);
            _DeleteCloseMotionCommand = new ModelCommand(DeleteCloseMotionExec, DeleteCloseMotionCanExec);

            _DeleteAllMotionsCommand = new ModelCommand(DeleteAllMotionsCommandExec, DeleteAllMotionsCommandCanExec);

            // Replaces the English default headers with translated ones. Only this constructor
            // does so.
            SetLocalizedMotionName();
        }

        public event HierarchicalLayerShutdown ShutDownEvent;
        /// <summary>
        /// Handlers of ShutDownEvent run before the selection subscription is removed.
        /// </summary>
        public void Shutdown()
        {
            if (ShutDownEvent != null)
            {
                ShutDownEvent();
            }

            // Clear LayerSelectionModel.PropertyChanged event handle so we can clean up. 
            if (_myModel != null && _myModel.LayerSelectionModel != null)
            {
                // A new delegate instance still removes the earlier one, because delegate equality
                // compares target and method. Without this the shared selection model would keep
                // the layer alive.
                _myModel.LayerSelectionModel.PropertyChanged -= new PropertyChangedEventHandler(OnSelectionModelPropertyChanged);
            }
        }

        private void SetLocalizedMotionName()
        {
            _openMotionNameHeader = StringTranslator.GetString("Titler.EnterMotion");
            _closeMotionNameHeader = StringTranslator.GetString("Titler.ExitMotion");
            _bodyMotionNameHeader = StringTranslator.GetString("Titler.EmphasisMotion");
        }

        private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property change on the selection model is ignored.
            if (e.PropertyName == "CurrentItem")
            {
                RaisePropertyChanged("IsCurrentItem");
            }
        }

        /// <summary>
        /// Set without notification, so bindings to ID do not refresh if it changes after they read
        /// it.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

		/// <summary>
		/// Stored in the base class's FullPath. Notifies only when the text actually changes.
		/// </summary>
		public string Label
		{
			get { return FullPath; }
			set 
			{ 
				if (FullPath != value)
				{
					FullPath = value;
					RaisePropertyChanged("Label");
				}
			}
		}

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    RaisePropertyChanged("IsEditing");
                }
            }
        }

        /// <summary>
        /// Any object type other than Group counts as a leaf. With no model or adapter the answer
        /// is false, so the layer is not treated as a leaf.
        /// </summary>
        public bool IsLeafNode
        {
            get
            {
                if (_myModel == null || _myModel.Adapter == null)
                {
                    return false;
                }
                if (_myModel.Adapter.Titler.GetObjectType(ID) != TitlerObjectTypes.Group)
                {
                    return true;
                }
                return false;
            }
        }

        public TitlerObjectTypes LayerType
        {
            get
            {
                if (_myModel == null || _myModel.Adapter == null)
                {
                    return TitlerObjectTypes.Unknown;
                }
                return _myModel.Adapter.Titler.GetObjectType(ID);
            }
        }

        /// <summary>
        /// Builds the resource key from the enum name. For example, Group gives
        /// "Titler.ObjectType.Group", which is passed to StringTranslator.
        /// </summary>
        public string LayerTypeLocalized
        {
            get
            {
                if (_myModel == null || _myModel.Adapter == null)
                {
                    return String.Empty;
                }
                TitlerObjectTypes layerType = _myModel.Adapter.Titler.GetObjectType(ID);
                String key = "Titler.ObjectType." + layerType.ToString();
                String localizedValue = Braveren.AppFramework.WPF.StringTranslator.GetString(key);
                return localizedValue;
            }
        }

		/// <summary>
		/// Hides the base Parent so callers get a typed layer. The result is null for a root or for
		/// a parent of another node type.
		/// </summary>
		public new HierarchicalLayer Parent
		{
			get { return base.Parent as HierarchicalLayer; }
		}
        
        /// <summary>
        /// An out-of-range index, including -1 on an empty list, returns null instead of throwing.
        /// A child that is not a HierarchicalLayer also yields null.
        /// </summary>
        public HierarchicalLayer GetChild(int Index)
        {
            if (Index < 0 || Index >= Children.Count)
                return null;

            return Children[Index] as HierarchicalLayer;
        }
        
        /// <summary>
        /// Depth-first search through every level below Node. The result is true for a grandchild
        /// as well as a direct child.
        /// </summary>
        public bool IsChildOf(HierarchicalLayer Node)
        {
            foreach (HierarchicalLayer child in Node.Children)
            {
                if (child == this)
                {
                    return true;
                }
                if (child.Children != null && child.Children.Count > 0)
                {
                    if (IsChildOf(child))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set 
            { 
                _IsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// The equality guard keeps repeated sets from raising events and requerying all four
        /// delete commands. Selection is one of the two inputs to every delete command's
        /// CanExecute.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value; 
                RaisePropertyChanged("IsSelected");
                UpdateAllDeleteMotionCanExec();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Compares references with the shared selection model's CurrentItem. The value is
        /// refreshed through OnSelectionModelPropertyChanged.
        /// </summary>
        public bool IsCurrentItem
        {
            get { return _myModel.LayerSelectionModel.CurrentItem == this; }
        }

        /// <summary>
        /// Duration is derived from both times, so changing either one also notifies Duration.
        /// </summary>
        public double StartTime 
        { 
            get { return _StartTime; }
            set
            {
                _StartTime = value;
                RaisePropertyChanged("StartTime");
                RaisePropertyChanged("Duration");
            }
        }

        /// <summary>
        /// EndTime feeds both Duration and CloseMotionStartTime. For example, EndTime 10 with
        /// CloseMotionDuration 2 gives a close start of 8.
        /// </summary>
        public double EndTime
        {
            get { return _EndTime; }
            set
            {
                _EndTime = value;
                RaisePropertyChanged("EndTime");
                RaisePropertyChanged("Duration");
                RaisePropertyChanged("CloseMotionStartTime");
            }
        }

        /// <summary>
        /// Not clamped. With StartTime 4 and EndTime 10 it is 6, and it goes negative if the times
        /// are reversed.
        /// </summary>
        public double Duration
        {
            get { return EndTime - StartTime; }
        }

        public double OpenMotionDuration 
        { 
            get { return _openMotionDuration; }
            set 
            { 
                _openMotionDuration = value;
                RaisePropertyChanged("OpenMotionDuration");
            }
        }
        public double CloseMotionDuration
        {
            get { return _closeMotionDuration; }
            set
            {
                _closeMotionDuration = value;
                RaisePropertyChanged("CloseMotionDuration");
                RaisePropertyChanged("CloseMotionStartTime");
            }
        }
        public double CloseMotionStartTime
        {
            get { return EndTime - CloseMotionDuration; }
        }

        /// <summary>
        /// Each motion flag setter requeries its own delete command and DeleteAll, since
        /// DeleteAll's CanExecute reads all three flags.
        /// </summary>
        public bool HasBodyMotion
        {
            get { return _hasBodyMotion; }
            set
            {
                if (_hasBodyMotion == value)
                    return;

                _hasBodyMotion = value;
                RaisePropertyChanged("HasBodyMotion");
                UpdateDeleteBodyMotionCanEx();
            }
        }

        public bool HasOpenMotion
        {
            get { return _hasOpenMotion; }
            set
            {
                if (_hasOpenMotion == value)
                    return;

                _hasOpenMotion = value;
                RaisePropertyChanged("HasOpenMotion");
                UpdateDeleteOpenMotionCanEx();
            }
        }

        public bool HasCloseMotion
        {
            get { return _hasCloseMotion; }
            set
            {
                if (_hasCloseMotion == value)
                    return;

                _hasCloseMotion = value;
                RaisePropertyChanged("HasCloseMotion");
                UpdateDeleteCloseMotionCanEx();
            }
        }

        /// <summary>
        /// Shows the header alone when no motion name is set. Otherwise it shows header, colon and
        /// name, for example "Emphasis Motion: Pulse".
        /// </summary>
        public string BodyMotionName
        {
            get
            {
                if (String.IsNullOrEmpty(_bodyMotionName))
                    return _bodyMotionNameHeader;
                return _bodyMotionNameHeader + ": " + _bodyMotionName;
            }
            set
            {
                _bodyMotionName = value;
                RaisePropertyChanged("BodyMotionName");
            }
        }

        public string OpenMotionName
        {
            get
            {
                if (String.IsNullOrEmpty(_openMotionName))
                    return _openMotionNameHeader;
                return _openMotionNameHeader + ": " + _openMotionName;
            }
            set
            {
                _openMotionName = value;
                RaisePropertyChanged("OpenMotionName");
            }
        }

        public string CloseMotionName
        {
            get
            {
                if (String.IsNullOrEmpty(_closeMotionName))
                    return _closeMotionNameHeader;
                return _closeMotionNameHeader + ": " + _closeMotionName;
            }
            set
            {
                _closeMotionName = value;
                RaisePropertyChanged("CloseMotionName");
            }
        }

        public ICommand DeleteOpenMotionCommand { get { return _DeleteOpenMotionCommand; } }
        /// <summary>
        /// Deletion goes through the model by layer ID. This layer's flags change only if the model
        /// later sets them.
        /// </summary>
        private void DeleteOpenMotionExec(Object Parameter)
        {
            if (_myModel != null)
            {
                _myModel.DeleteMotionCommand(ID, MotionTypes.Enter);
            }
        }
        private bool DeleteOpenMotionCanExec(Object Parameter)
        {
            return IsSelected && HasOpenMotion;
        }
        /// <summary>
        /// Open, body and close each have a matching helper that raises CanExecuteChanged on its
        /// own command plus DeleteAll.
        /// </summary>
        private void UpdateDeleteOpenMotionCanEx()
        {
            _DeleteOpenMotionCommand.OnCanExecuteChanged();
            _DeleteAllMotionsCommand.OnCanExecuteChanged();
        }

        private void UpdateDeleteBodyMotionCanEx()
        {
            _DeleteBodyMotionCommand.OnCanExecuteChanged();
            _DeleteAllMotionsCommand.OnCanExecuteChanged();
        }

        private void UpdateDeleteCloseMotionCanEx()
        {
            _DeleteCloseMotionCommand.OnCanExecuteChanged();
            _DeleteAllMotionsCommand.OnCanExecuteChanged();
        }
        /// <summary>
        /// Used when selection changes, because selection gates all four delete commands.
        /// </summary>
        private void UpdateAllDeleteMotionCanExec()
        {
            _DeleteBodyMotionCommand.OnCanExecuteChanged();
            _DeleteOpenMotionCommand.OnCanExecuteChanged();
            _DeleteCloseMotionCommand.OnCanExecuteChanged();
            _DeleteAllMotionsCommand.OnCanExecuteChanged();
        }

        public ICommand DeleteBodyMotionCommand { get { return _DeleteBodyMotionCommand; } }
        private void DeleteBodyMotionExec(Object Parameter)
        {
            if (_myModel != null)
            {
                _myModel.DeleteMotionCommand(ID, MotionTypes.Emphasis);
            }
        }
        private bool DeleteBodyMotionCanExec(Object Parameter)
        {
            return IsSelected && HasBodyMotion;
        }

        public ICommand DeleteCloseMotionCommand { get { return _DeleteCloseMotionCommand; } }
        private void DeleteCloseMotionExec(Object Parameter)
        {
            if (_myModel != null)
            {
                _myModel.DeleteMotionCommand(ID, MotionTypes.Exit);
            }
        }
        private bool DeleteCloseMotionCanExec(Object Parameter)
        {
            return IsSelected && HasCloseMotion;
        }

        public ICommand DeleteAllMotionsCommand { get { return _DeleteAllMotionsCommand; } }
        /// <summary>
        /// Combines the present motions into one flags value so the model deletes them in a single
        /// call. For example, open and close present gives Enter | Exit.
        /// </summary>
        private void DeleteAllMotionsCommandExec(Object Parameter)
        {
            if (_myModel != null)
            {
                MotionTypes motionTypesToRemove = MotionTypes.None;
                if (HasOpenMotion)
                {
                    motionTypesToRemove = motionTypesToRemove | MotionTypes.Enter;
                }
                if (HasBodyMotion)
                {
                    motionTypesToRemove = motionTypesToRemove | MotionTypes.Emphasis;
                }
                if (HasCloseMotion)
                {
                    motionTypesToRemove = motionTypesToRemove | MotionTypes.Exit;
                }
                _myModel.DeleteMotionCommand(ID, motionTypesToRemove);
            }
        }
        private bool DeleteAllMotionsCommandCanExec(Object Parameter)
        {
            return IsSelected && (HasOpenMotion || HasBodyMotion || HasCloseMotion);
        }

        public ICommand ToggleLayerVisibilityCommand { get { return _ToggleLayerVisibilityCommand; } }
        /// <summary>
        /// Acts on the layer passed as the command parameter, not necessarily this one. A parameter
        /// of any other type is ignored.
        /// </summary>
        private void ToggleLayerVisibilityExec(Object param)
        {
            HierarchicalLayer layer = param as HierarchicalLayer;
            if (layer != null && _myModel != null)
            {
                _myModel.ToggleLayerVisibilityCommand(layer);
            }
        }

        /// <summary>
        /// Forwarded from the owning model. It is null when the layer has no model.
        /// </summary>
        public Braveren.RenroTia.Api.IIMGPlayerModel IMGPlayerModel
        {
            get
            {
                if (_myModel != null)
                {
                    return _myModel.IMGPlayerModel;
                }
                return null;
            }
        }



        /// <summary>
        /// Set only by the model constructor. Command handlers and type lookups test it for null
        /// before use.
        /// </summary>
        private LayerListModel _myModel;

        /// <summary>
        /// Stays -1 until the owner assigns a real object ID.
        /// </summary>
        private int _id = -1;
        private string _name = "";
        private bool _isEditing = false;
        private bool _IsExpanded = true;
        private bool _isSelected = false;
        private bool _isVisible = true;
        private double _StartTime;
        private double _EndTime;
        private double _openMotionDuration;
        private double _closeMotionDuration;

        private bool _hasBodyMotion = false;
        private bool _hasOpenMotion = false;
        private bool _hasCloseMotion = false;

        private string _bodyMotionName;
        private string _openMotionName;
        private string _closeMotionName;

        /// <summary>
        /// English fallbacks. SetLocalizedMotionName overwrites them when a model constructor runs.
        /// </summary>
        private string _bodyMotionNameHeader = "Emphasis Motion";
        private string _openMotionNameHeader = "Enter Motion";
        private string _closeMotionNameHeader = "Exit Motion";

        /// <summary>
        /// Created in each constructor before any property setter can call OnCanExecuteChanged on
        /// them.
        /// </summary>
        private ModelCommand _DeleteOpenMotionCommand;
        private ModelCommand _DeleteBodyMotionCommand;
        private ModelCommand _DeleteCloseMotionCommand;
        private ModelCommand _DeleteAllMotionsCommand;
        private ModelCommand _ToggleLayerVisibilityCommand;
    }
}
