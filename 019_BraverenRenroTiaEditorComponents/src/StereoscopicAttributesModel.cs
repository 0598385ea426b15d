/*
 * Edits the text depth of a stereoscopic title scene and toggles the scene's stereoscopic flag.
 * One Z position property (range -100 to 100, default 0, step 1) is wrapped in an extended
 * parameter property and exposed through a property bag. User edits flow back to the scene as a
 * "PositionZ" command. Selection and parameter notifications reload the value from the titler,
 * with the change handler detached during the reload. IsViewEnabled gates both outgoing commands
 * and some change notifications; InitializeModel sets it and ResetModel clears it.
 */
#region Using Directives

using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

#endregion

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    internal class StereoscopicAttributesModel : BaseTitleEditorModel, IStereoscopicAttributesModel
    {
        #region Constants

        /// <summary>
        /// The float literal is widened to double; MinRange mirrors it, giving a symmetric range of
        /// -100 to 100.
        /// </summary>
        private const double MaxRange = 100.0f;
        private const double MinRange = -1 * MaxRange;

        #endregion

        #region Members

        private ValuePropertyDouble _zPositionProperty;
        private ExtendedTitleParameterValueProperty _etpZPositionProperty;

        private ValuePropertyBag _bag;

        private bool _isViewEnabled = false;

        private bool _isDepthEnabled = false;

        private bool _isStereoscopic = false;

        private uint _inputId = 0;

        private readonly ModelCommand _tieToStereoscopicPropertyCommand;

        #endregion

        #region  Public Properties

        /// <summary>
        /// Change notification is raised only while the view is enabled, so assignments made while
        /// initializing or reset stay silent.
        /// </summary>
        public ValuePropertyDouble ZPositionProperty
        {
            get { return _zPositionProperty; }
            set
            {
                _zPositionProperty = value;

                if (IsViewEnabled)
                    OnPropertyChanged("ZPositionProperty");
            }
        }

        public ExtendedTitleParameterValueProperty EtpZPositionProperty
        {
            get{return _etpZPositionProperty;}
            set
            {
                _etpZPositionProperty = value;

                if (IsViewEnabled)
                    OnPropertyChanged("EtpZPositionProperty");
            }
        }

        public ValuePropertyBag PropertyBag
        {
            get { return _bag; }
            internal set
            {
                _bag = value;
                OnPropertyChanged("PropertyBag");
            }
        }

        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }

            set
            {
                _isViewEnabled = value;
                OnPropertyChanged("IsViewEnabled");
            }
        }

        public bool IsDepthEnabled
        {

            get { return _isDepthEnabled; }

            set
            {
                _isDepthEnabled = value;
                OnPropertyChanged("IsDepthEnabled");
            }
        }

        public bool IsStereoscopic
        {

            get { return _isStereoscopic; }

            set
            {
                _isStereoscopic = value;
                OnPropertyChanged("IsStereoscopic");
            }
        }

        private uint InputId
        {
            get { return _inputId; }
            set
            {
                _inputId = value;
            }
        }
        #endregion

        #region Constructors

        public StereoscopicAttributesModel()
            : base()
        {
            ValuePropertyBag vpbStereoscopic = new ValuePropertyBag();
            vpbStereoscopic.IsExpanded = true;

            // Z Position For the textDepth.
            string sPositionName = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.TextDepth");
            // The change callback is registered here, so any later Value change on this property
            // reaches OnZPositionPropertyChangeEvent.
            ZPositionProperty = new ValuePropertyDouble("ZPositionProperty", sPositionName, sPositionName,
                           MinRange, MaxRange, 0.0f, 1.0f, true, true, false, "", OnZPositionPropertyChangeEvent);
            ZPositionProperty.HasUpDownButton = true;

            EtpZPositionProperty = new ExtendedTitleParameterValueProperty(ZPositionProperty, null, false);
            
            bool bCanReset = true;
            EtpZPositionProperty.Visible = true;
            // The activate/reset control is shown only when the value differs from its default; it
            // starts hidden because the value starts at the default 0.
            EtpZPositionProperty.ActivateParameterProperty.Visible = !EtpZPositionProperty.ValueProperty.IsDefault;
            (EtpZPositionProperty.ActivateParameterProperty as ValuePropertyBase).ResetButtonVis = bCanReset;
            EtpZPositionProperty.IsKeyframesEnabled = false;
            vpbStereoscopic.Add(EtpZPositionProperty);

            PropertyBag = vpbStereoscopic;

            _tieToStereoscopicPropertyCommand = new ModelCommand(TieToStereoscopicPropertyCommandExecute);
        }

        /// <summary>
        /// Only "Changing" and "Value" notifications are acted on; any other property name is
        /// ignored.
        /// </summary>
        private void OnZPositionPropertyChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName != "Changing" && propertyName != "Value")
                return;

            ValuePropertyDouble vpb = sender as ValuePropertyDouble;

            ExtendedTitleParameterValueProperty etvp = sender.Parent as ExtendedTitleParameterValueProperty;

            if (etvp != null)
            {
                // This keeps the reset control's visibility in step with the value. For example,
                // dragging the value from 0 to 5 shows the control, and returning to 0 hides it
                // again.
                etvp.ActivateParameterProperty.Visible = !(vpb.Value.Equals(vpb.Default));
            }

            // Edits reach the scene only while the view is enabled, so a change made while the
            // model is reset does not produce a command.
            if(IsViewEnabled)
            {
                this.UpdateSelectedTextDepth();
            }
        }

        #endregion

        #region IModel Overrides

        public override string Description
        {
            get { return "Stereoscopic Attributes Model"; }
        }

        protected override void ForceDocumentUpdate()
        {
            this.UpdateDocument();
        }

        private void UpdateDocument()
        {
            // The refresh is skipped unless both the adapter and the document exist.
            if (Adapter == null || Document == null)
                return;
            Document.Refresh();
        }

        public override void OnDocumentSet()
        {
        }
        #endregion

        #region BaseTitleEditorModel Overrides

        public override void ResetModel()
        {
            IsViewEnabled = false;
        }

        /// <summary>
        /// The order matters here. Depth is first computed from the selection alone, then
        /// IsStereoscopic is read and UpdateDepthVisibility recomputes depth including that flag,
        /// and IsViewEnabled is set last so the value reload does not raise ZPosition notifications
        /// while the model is still initializing.
        /// </summary>
        public override void InitializeModel()
        {
            if (Adapter == null)
                return;

            IsDepthEnabled = ((Adapter.Titler.GetSelectedObjectCount() == 1) && (!Adapter.Titler.DoesSelectionIncludeNonTextLayerObject()));
            IsStereoscopic = Adapter.Titler.GetSceneStereoscopic();

            UpdateDepthVisibility();

            IsViewEnabled = true;
        }
        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            base.OnTitleChangedUIThread(changedArgs);

            foreach (TitleChangedInfo tci in changedArgs.ChangedObjectIds)
            {
                switch (tci.type)
                {
                    case TitlerNotificationTypes.SelectSet:
                    {
                        UpdateDepthVisibility();
                        break;
                    }

                    case TitlerNotificationTypes.ParameterChange:
                    {
                        // Depth is cleared first; UpdateDepthVisibility sets it again only when an
                        // adapter and a titler are present, so without them it stays false.
                        IsDepthEnabled = false;
                        UpdateDepthVisibility();
                        break;
                    }
                }
            }
        }

        public void SetBackgroundVideoMarkInCommand(MTime TimeShift, bool Simulate)
        {
            if (Adapter == null)
                return;

            IMontageShiftInputCommand cmd = _cmdReg.CreateCommand<IMontageShiftInputCommand>();
            cmd.TimeShift = TimeShift;
            // The unsigned ID is cast to int; in an unchecked context, values above int.MaxValue
            // become negative.
            cmd.InputId = (int)InputId;
            cmd.TargetObjectId = Adapter.SourceID;
            cmd.Simulate = Simulate;

            // A simulated shift runs asynchronously with no callbacks, while a real shift runs
            // synchronously on the command sequence.
            if (Simulate)
            {
                this.CommandSequence.ExecuteAsync(cmd, null, null);
            }
            else
            {
                this.CommandSequence.Execute(cmd);
            }
        }

        /// <summary>
        /// The whole scene receives the current depth value as its "PositionZ" parameter. Nothing
        /// is sent if there is no adapter or the command cannot be created.
        /// </summary>
        public void UpdateSelectedTextDepth()
        {
            if(Adapter == null)
                return;
            int scene = Adapter.Titler.GetScene();
            ISetDoubleParameterSceneCommand moveTextCommand = (ISetDoubleParameterSceneCommand)CreateTitleCommand<ISetDoubleParameterSceneCommand>();
            if(null == moveTextCommand)
                return;

            moveTextCommand.ObjectId = scene;
            moveTextCommand.ParameterName = "PositionZ";
            moveTextCommand.ParameterValue = _zPositionProperty.Value;
            this.CommandSequence.Execute(moveTextCommand);
        }
        public void UpdateDepthVisibility()
        {
            if( (Adapter != null) && (Adapter.Titler != null) )
            {
                // Depth is editable only when exactly one object is selected, the selection
                // contains only text layer objects, and the scene is stereoscopic.
                IsDepthEnabled = ((Adapter.Titler.GetSelectedObjectCount() == 1) && (!Adapter.Titler.DoesSelectionIncludeNonTextLayerObject())) && IsStereoscopic;

                // The handler is detached while the titler's current depth is loaded; otherwise
                // the load would fire OnZPositionPropertyChangeEvent and send the same depth back
                // to the scene as a new command.
                _zPositionProperty.ChangeEvent -= OnZPositionPropertyChangeEvent;
                _zPositionProperty.Value = Adapter.Titler.GetTextLayerDepth();
                _zPositionProperty.ChangeEvent += OnZPositionPropertyChangeEvent;
                
                if(IsDepthEnabled)
                {
                    // Assigning the same instance back raises PropertyChanged, provided the view
                    // is enabled, so bindings pick up the reloaded value.
                    ZPositionProperty = _zPositionProperty;
                }
            }
        }
        #endregion

        #region IStereoscopicAttributesModel Members

        public System.Windows.Input.ICommand TieToStereoscopicPropertyCommand
        {
            get { return _tieToStereoscopicPropertyCommand; }
        }

        /// <summary>
        /// Handle Command to change the scene value for 'Stereoscopic'
        /// </summary>
        /// <param name="parameter"></param>
        public void TieToStereoscopicPropertyCommandExecute(object parameter)
        {
            if (Adapter != null)
            {
                int scene = Adapter.Titler.GetScene();
                ISetBoolParameterSceneCommand setBoolCommand = 
                    (ISetBoolParameterSceneCommand)CreateTitleCommand<ISetBoolParameterSceneCommand>();
                if (null == setBoolCommand)
                {
                    return;
                }
                setBoolCommand.ObjectId = scene;
                setBoolCommand.ParameterName = "Stereoscopic";
                setBoolCommand.ParameterValue = IsStereoscopic;
                // While the view is disabled, the command is sent in simulate mode.
                setBoolCommand.Simulate = !IsViewEnabled;
                this.CommandSequence.Execute(setBoolCommand);
            }
            // This runs even without an adapter; UpdateDepthVisibility checks the adapter itself,
            // so depth availability then follows the new IsStereoscopic value.
            UpdateDepthVisibility();
        }


        #endregion
    }
}
