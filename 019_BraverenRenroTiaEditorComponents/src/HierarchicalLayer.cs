/*
 * Holds one node of a title editor's layer tree, and exposes its timing, motion and display state
 * as change-notifying properties and its delete and visibility actions as commands. The node may
 * hold a LayerListModel. Through it the node gets its object type from the adapter's Titler, sends
 * motion deletions and visibility toggles, and checks whether it is the current item. Setting
 * IsSelected or any Has...Motion flag makes the matching delete commands re-evaluate CanExecute,
 * so the commands are built in both constructors before any setter can run. Built with a model,
 * the node listens to the model's selection model, and Shutdown fires ShutDownEvent and then
 * removes that listener.
 */
using System;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util;
using System.ComponentModel;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Called when a hierarchical layer is shut down
    /// </summary>
    public delegate void HierarchicalLayerShutdown();

    /// <summary>
    /// An item in the hierarchical layer list
    /// </summary>
    public class HierarchicalLayer : TreeNode
    {
        /// <summary>
        /// Stays null when the parameterless constructor or a null model is used; the motion
        /// commands, the type lookups and IMGPlayerModel then fall back to doing nothing or to
        /// default values.
        /// </summary>
        private LayerListModel _myModel = null;

        /// <summary>
        /// The event fired when the object is being shut down.
        /// </summary>
        public event HierarchicalLayerShutdown ShutDownEvent;

        /// <summary>
        /// Shuts this object down.
        /// </summary>
        public void Shutdown() 
        { 
            // Subscribers are notified first, and only afterwards is the node detached from the
            // selection model.
            if (null != ShutDownEvent) 
            { 
                ShutDownEvent(); 
            } 

            // Undoes the subscription made by the model-taking constructor; without it the
            // selection model keeps a reference to this node and keeps raising IsCurrentItem on it
            // after shutdown.
            if (null != _myModel && null != _myModel.LayerSelectionModel)
            {
                _myModel.LayerSelectionModel.PropertyChanged -= OnSelectionModelPropertyChanged;
            }
        }

        /// <summary>
        /// Stays -1 until assigned. The ID is what gets passed to the Titler for type lookups and
        /// to the model for motion deletion and visibility.
        /// </summary>
        private int _id = -1;
        private string _name = "";

        private bool _IsExpanded = true;
        private bool _isEditing = false;
        private bool _isSelected = false;
        private bool _isVisible = true;
        

        /// <summary>
        /// Duration and CloseMotionStartTime are derived from these values, so their setters also
        /// raise those derived names.
        /// </summary>
        private double _StartTime = 0.0f;
        private double _EndTime = 0.0f;
        private double _openMotionDuration = 0.0f;
        private double _closeMotionDuration = 0.0f;

        private bool _hasBodyMotion = false;
        private bool _hasOpenMotion = false;
        private bool _hasCloseMotion = false;
        /// <summary>
        /// A null or empty name makes the matching display property show only its header.
        /// </summary>
        private string _bodyMotionName = null;
        private string _openMotionName = null;
        private string _closeMotionName = null;

        /// <summary>
        /// English defaults kept by the parameterless constructor; the model-taking constructor
        /// replaces them with translated text through SetLocalizedMotionName.
        /// </summary>
        private string _bodyMotionNameHeader = "Emphasis Motion";
        private string _openMotionNameHeader = "Enter Motion";
        private string _closeMotionNameHeader = "Exit Motion";
        
        /// <summary>
        /// Constructs a node
        /// </summary>
        public HierarchicalLayer()
        {
            // No model is stored here, so the execute handlers of these commands find _myModel
            // null and do nothing. The visibility command gets null as its can-execute argument.
            _ToggleLayerVisibilityCommand = new ModelCommand(ToggleLayerVisibilityExec, null);
            _DeleteOpenMotionCommand = new ModelCommand(DeleteOpenMotionExec, DeleteOpenMotionCanExec);
            _DeleteBodyMotionCommand = new ModelCommand(DeleteBodyMotionExec, DeleteBodyMotionCanExec);
            _DeleteCloseMotionCommand = new ModelCommand(DeleteCloseMotionExec, DeleteCloseMotionCanExec);
            _DeleteAllMotionsCommand = new ModelCommand(DeleteAllMotionsCommandExec, DeleteAllMotionsCommandCanExec);
        }

        /// <summary>
        /// Constructs a node
        /// </summary>
        public HierarchicalLayer(LayerListModel Model)
        {
            // With a null model nothing is stored or subscribed, and the node behaves like one
            // from the parameterless constructor.
            if(Model != null)
            {
                _myModel = Model;
                if (null != Model.LayerSelectionModel)
                {
                    Model.LayerSelectionModel.PropertyChanged += OnSelectionModelPropertyChanged;
                }
            }

            // The commands are created in both constructors, so the Update helpers can rely on
            // them when IsSelected or any Has...Motion flag changes.
            _ToggleLayerVisibilityCommand    = new ModelCommand(ToggleLayerVisibilityExec, null);
            _DeleteOpenMotionCommand = new ModelCommand(DeleteOpenMotionExec, DeleteOpenMotionCanExec);
            _DeleteBodyMotionCommand = new ModelCommand(DeleteBodyMotionExec, DeleteBodyMotionCanExec);
            _DeleteCloseMotionCommand = new ModelCommand(DeleteCloseMotionExec, DeleteCloseMotionCanExec);
            _DeleteAllMotionsCommand = new ModelCommand(DeleteAllMotionsCommandExec, DeleteAllMotionsCommandCanExec);
            // Only this constructor localizes the three motion headers.
            SetLocalizedMotionName();
        }

        private void SetLocalizedMotionName()
        {
            _openMotionNameHeader = StringTranslator.GetString("Titler.EnterMotion");
            _closeMotionNameHeader = StringTranslator.GetString("Titler.ExitMotion");
            _bodyMotionNameHeader = StringTranslator.GetString("Titler.EmphasisMotion");
        }

        private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of the selection model's CurrentItem makes every subscribed node raise
            // IsCurrentItem, so each binding re-reads whether its node is now current. Other
            // property names are ignored.
            if (e.PropertyName == "CurrentItem")
            {
                RaisePropertyChanged("IsCurrentItem");
            }
        }
        
        /// <summary>
        /// Unique ID used to communicate with the Titler
        /// </summary>
        public int ID
        {
            // The setter raises no change notification, so a binding to ID does not see later
            // changes.
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Name of the layer
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Always notifies, even when the value is unchanged.
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Path of the layer in the list
        /// </summary>
        public string Label
        {
            // Label has no field of its own. It reads and writes the inherited FullPath and
            // notifies only when the value actually differs.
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

        /// <summary>
        /// Whether or not this node is in edit mode
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            set 
            {
                // The equality guard keeps a repeated set from raising IsEditing again.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    RaisePropertyChanged("IsEditing");
                }
            }
        }

        /// <summary>
        /// Whether or not this node is a leaf node that cannot hold children
        /// </summary>
        public bool IsLeafNode
        {
            get 
            {
                // Without a model or adapter, every node reports as not a leaf, so it is treated
                // as able to hold children.
                if (_myModel == null || _myModel.Adapter == null)
                    return false;

                // Any type other than Group counts as a leaf, Unknown included.
                if (_myModel.Adapter.Titler.GetObjectType(ID) != TitlerObjectTypes.Group)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets the type of layer this is
        /// </summary>
        public TitlerObjectTypes LayerType
        {
            get 
            {
                // Unknown here means no model or adapter is available; otherwise the Titler's
                // answer for ID is returned.
                if (_myModel == null || _myModel.Adapter == null)
                    return TitlerObjectTypes.Unknown;

                return _myModel.Adapter.Titler.GetObjectType(ID);
            }
        }

        /// <summary>
        /// Gets the localized name of the type of layer this is
        /// </summary>
        public string LayerTypeLocalized
        {
            get
            {
                if (_myModel == null || _myModel.Adapter == null)
                    return string.Empty;

                TitlerObjectTypes objType = _myModel.Adapter.Titler.GetObjectType(ID);
                // The resource key is built from the enum name, e.g. Group gives
                // "Titler.ObjectType.Group".
                string key = "Titler.ObjectType." + objType.ToString();
                string value = StringTranslator.GetString(key);
                return value;
            }
        }

        /// <summary>
        /// Gets the parent of this layer if it has one
        /// </summary>
        public HierarchicalLayer Parent
        {
            // The "as" cast gives null when there is no parent or the TreeNode parent is not a
            // HierarchicalLayer.
            get { return base.Parent as HierarchicalLayer; }
        }
        
        /// <summary>
        /// Gets a child of this layer if it has any children
        /// </summary>
        public HierarchicalLayer GetChild(int Index)
        {
            // Out-of-range indices return null instead of throwing, and so does a child of another
            // TreeNode type.
            if (Index >= 0 && Index < Children.Count)
                return Children[Index] as HierarchicalLayer;

            return null;
        }

        /// <summary>
        /// Returns weather an object is a child of another one or indirectly of that one
        /// </summary>
        /// <param name="Node"></param>
        /// <returns></returns>
        public bool IsChildOf(HierarchicalLayer Node)
        {
            // Searches Node's whole subtree depth-first. A node is not counted as its own child,
            // so x.IsChildOf(x) is false unless x appears below itself. Node must not be null, and
            // the typed foreach casts each child, so every child must be a HierarchicalLayer.
            foreach ( HierarchicalLayer child in Node.Children)
            {
                if(child == this)
                {
                    return true;
                }
                else if(child.Children != null && child.Children.Count > 0)
                {
                    // Recurses only into children that have children of their own; a match
                    // anywhere below stops the search at once.
                    if(IsChildOf(child)==true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Whether or not the node is expanded
        /// </summary>
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set 
            {
                // Notifies on every set, even when the value is unchanged.
                _IsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Whether or not the node is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set 
            {
                // Repeated sets return early, so they raise no notification and no command
                // re-evaluation.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged("IsSelected");
                // All four delete commands require IsSelected, so each must re-query CanExecute.
                UpdateAllDeleteMotionCanExec();
            }
        }

        /// <summary>
        /// Whether or not the node is visible
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Only stores and notifies; the actual toggle goes through
                // ToggleLayerVisibilityCommand on the model.
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Returns whether this item is the current item within its association collection
        /// </summary>    
        public bool IsCurrentItem
        {
            get
            {
                // Needs a model with a non-null LayerSelectionModel, so it is only usable on nodes
                // built through the model-taking constructor.
                return _myModel.LayerSelectionModel.CurrentItem == this;
            }
        }

        /// <summary>
        /// Start Time of the layer
        /// </summary>
        public double StartTime
        {
            get { return _StartTime; }
            set 
            { 
                _StartTime = value;
                RaisePropertyChanged("StartTime");
                // Duration depends on StartTime, so it is raised as well.
                RaisePropertyChanged("Duration");
            }
        }

        /// <summary>
        /// End Time of the layer
        /// </summary>
        public double EndTime
        {
            get { return _EndTime; }
            set 
            { 
                _EndTime = value;
                RaisePropertyChanged("EndTime");
                RaisePropertyChanged("Duration");
                // Both Duration and CloseMotionStartTime are computed from EndTime, so both are
                // raised with it.
                RaisePropertyChanged("CloseMotionStartTime");
            }
        }

        /// <summary>
        /// Duration of the layer (EndTime - StartTime)
        /// </summary>
        public double Duration
        {
            // No clamping is applied. For example, StartTime 2.0 and EndTime 5.0 give 3.0, and
            // swapping them gives -3.0.
            get { return EndTime - StartTime; }
        }

        /// <summary>
        /// Duration of the open motion
        /// </summary>
        public double OpenMotionDuration
        {
            get { return _openMotionDuration; }
            set
            {
                _openMotionDuration = value;
                // No derived value depends on the open duration, so only its own name is raised.
                RaisePropertyChanged("OpenMotionDuration");
            }
        }

        /// <summary>
        /// Duration of the close motion
        /// </summary>
        public double CloseMotionDuration
        {
            get { return _closeMotionDuration; }
            set 
            {
                _closeMotionDuration = value;
                RaisePropertyChanged("CloseMotionDuration"); 
                // CloseMotionStartTime is computed from this duration, so it is raised too.
                RaisePropertyChanged("CloseMotionStartTime");
            }
        }

        /// <summary>
        /// Start time of the close motion
        /// </summary>
        public double CloseMotionStartTime
        {
            get
            {
                // For example, EndTime 5.0 and CloseMotionDuration 1.5 give 3.5.
                return EndTime - CloseMotionDuration;
            }
        }

        /// <summary>
        /// Controls visibility of the body motion delete option
        /// </summary>
        public bool HasBodyMotion
        {
            get
            {
                return _hasBodyMotion;
            }
            set
            {
                // The guard keeps command re-evaluation from running when the flag does not
                // change.
                if (_hasBodyMotion == value)
                    return;

                _hasBodyMotion = value;
                RaisePropertyChanged("HasBodyMotion");
                // Refreshes both the body delete command and the delete-all command, since both
                // depend on this flag.
                UpdateDeleteBodyMotionCanEx();
            }
        }

        /// <summary>
        /// Controls visibility of the open motion delete option
        /// </summary>
        public bool HasOpenMotion
        {
            get
            {
                return _hasOpenMotion;
            }
            set
            {
                if (_hasOpenMotion == value)
                    return;

                _hasOpenMotion = value;
                RaisePropertyChanged("HasOpenMotion");
                UpdateDeleteOpenMotionCanEx();
            }
        }

        /// <summary>
        /// Controls visibility of the close motion delete option
        /// </summary>
        public bool HasCloseMotion
        {
            get
            {
                return _hasCloseMotion;
            }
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
        /// Body motion name
        /// </summary>
        public string BodyMotionName
        {
            get
            {
                // For example, a stored name "Fade" gives "Emphasis Motion: Fade" with the English
                // header, while null or empty gives the header alone.
                if (string.IsNullOrEmpty(_bodyMotionName))
                {
                    return _bodyMotionNameHeader;
                }
                else
                {
                    return _bodyMotionNameHeader + ": " + _bodyMotionName;
                }
            }
            set 
            { 
                // Stores the raw name; the getter adds the header.
                _bodyMotionName = value;
                RaisePropertyChanged("BodyMotionName");
            }
        }

        /// <summary>
        /// Open motion name
        /// </summary>
        public string OpenMotionName
        {
            get
            {
                if (string.IsNullOrEmpty(_openMotionName))
                {
                    return _openMotionNameHeader;
                }
                else
                {
                    // Same header-plus-name format as BodyMotionName, using the enter-motion
                    // header.
                    return _openMotionNameHeader + ": " + _openMotionName; 
                }
            }
            set
            {
                _openMotionName = value;
                RaisePropertyChanged("OpenMotionName");
            }
        }

        /// <summary>
        /// Close motion name
        /// </summary>
        public string CloseMotionName
        {
            get
            {
                if (string.IsNullOrEmpty(_closeMotionName))
                {
                    return _closeMotionNameHeader;
                }
                else
                {
                    // Same format, using the exit-motion header.
                    return _closeMotionNameHeader + ": "+ _closeMotionName;
                }
            }
            set
            {
                _closeMotionName = value;
                RaisePropertyChanged("CloseMotionName");
            }
        }

        /// <summary>
        ///  Delete Open motion
        /// </summary>

        private ModelCommand _DeleteOpenMotionCommand;

        public ICommand DeleteOpenMotionCommand
        {
            get { return _DeleteOpenMotionCommand; }
        }

        void DeleteOpenMotionExec(object Parameter)
        {
            if (_myModel != null)
            {
                // Deletes only the enter motion of the layer identified by ID.
                _myModel.DeleteMotionCommand(ID, MotionTypes.Enter);
            }
        }

        bool DeleteOpenMotionCanExec(object Parameter)
        {
            // Enabled only while the node is selected and actually has an enter motion.
            if (IsSelected && HasOpenMotion == true)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Each per-motion flag also feeds DeleteAllMotions' CanExecute, so both commands are
        /// refreshed together.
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
        /// Used when IsSelected changes, because every delete command checks selection.
        /// </summary>
        private void UpdateAllDeleteMotionCanExec()
        {
            _DeleteBodyMotionCommand.OnCanExecuteChanged();
            _DeleteOpenMotionCommand.OnCanExecuteChanged();
            _DeleteCloseMotionCommand.OnCanExecuteChanged();
            _DeleteAllMotionsCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// Delete Body motion
        /// </summary>

        private ModelCommand _DeleteBodyMotionCommand;

        public ICommand DeleteBodyMotionCommand
        {
            get { return _DeleteBodyMotionCommand; }
        }

        void DeleteBodyMotionExec(object Parameter)
        {
            if (_myModel != null)
            {
                // Deletes the emphasis motion; Emphasis corresponds to the "body" naming used in
                // these members.
                _myModel.DeleteMotionCommand(ID, MotionTypes.Emphasis);
            }
        }

        bool DeleteBodyMotionCanExec(object Parameter)
        {
            // Enabled only while the node is selected and has an emphasis motion.
            if (IsSelected && HasBodyMotion == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete Close motion
        /// </summary>

        private ModelCommand _DeleteCloseMotionCommand;

        public ICommand DeleteCloseMotionCommand
        {
            get { return _DeleteCloseMotionCommand; }
        }

        void DeleteCloseMotionExec(object Parameter)
        {
            if (_myModel != null)
            {
                // Deletes the exit motion; Exit corresponds to the "close" naming used in these
                // members.
                _myModel.DeleteMotionCommand(ID, MotionTypes.Exit);
            }
        }

        bool DeleteCloseMotionCanExec(object Parameter)
        {
            // Enabled only while the node is selected and has an exit motion.
            if (IsSelected && HasCloseMotion == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete All Motions Commands
        /// </summary>

        private ModelCommand _DeleteAllMotionsCommand;

        public ICommand DeleteAllMotionsCommand
        {
            get{ return _DeleteAllMotionsCommand; }
        }

        private void DeleteAllMotionsCommandExec(object Parameter)
        {
            if( _myModel != null)
            {
                // Combines the present motions into one flag value for a single model call. For
                // example, with enter and exit present and no emphasis, Enter | Exit is passed. If
                // no flag is set, None is passed.
                MotionTypes motionTypeToDelete = MotionTypes.None;
                if (HasOpenMotion)
                {
                    motionTypeToDelete |= MotionTypes.Enter; 
                }
                if (HasBodyMotion)
                {
                    motionTypeToDelete |= MotionTypes.Emphasis;
                }
                if(HasCloseMotion)
                {
                    motionTypeToDelete |= MotionTypes.Exit;
                }
                _myModel.DeleteMotionCommand(ID, motionTypeToDelete);
            }
        }

        private bool DeleteAllMotionsCommandCanExec(object Parameter)
        {
            // Enabled while selected and at least one of the three motions exists.
            if (IsSelected == true && (HasOpenMotion || HasBodyMotion || HasCloseMotion))
               {
                     return true;
               }
               return false;
        }

        /// <summary>
        /// Toggle layer visibility command
        /// </summary>

        private ModelCommand _ToggleLayerVisibilityCommand;

        public ICommand ToggleLayerVisibilityCommand
        {
            get { return _ToggleLayerVisibilityCommand; }
        }

        void ToggleLayerVisibilityExec(object param)
        {
            // The layer to toggle comes from the command parameter, not from this node. A
            // parameter that is not a HierarchicalLayer makes the call do nothing.
            HierarchicalLayer hierarchicalLayer = param as HierarchicalLayer;
            if (hierarchicalLayer != null & _myModel != null)
            {
                _myModel.ToggleLayerVisibilityCommand(hierarchicalLayer);
            }
        }     

        
        /// <summary> Gets the player model of the layer list model, if there is one.
        /// </summary>
	    public IIMGPlayerModel IMGPlayerModel {
		    // Passes through the model's player model, or gives null when the node has no model.
		    get {
			    if (_myModel != null) {
				    return _myModel.IMGPlayerModel;
			    }
			    return null;
		    }
	    }
    }
}
