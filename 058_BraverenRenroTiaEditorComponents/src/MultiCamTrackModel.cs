/*
 * Holds the multi-cam track editor's state and forwards added objects to the view. The view is
 * kept in a static field that MultiCamTrackViewFactory assigns on each Create, so all model
 * instances share the most recently created view. Shutdown unregisters the model, clears that
 * shared view and then runs base shutdown. AddObject silently does nothing while no view is set.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Diagnostics.CodeAnalysis;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Threading;
using Braveren.AppFramework.WPF.Controls;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Editor model behind the multi-cam track view.
    /// </summary>
    internal class MultiCamTrackModel : EditorModel, IMultiCamTrackModel
    {
        // sub-models
        private IRichLibraryModel _compactLibraryModel;
        /// <summary>
        /// Backing field for MultiCamEditorModel; MultiCamTrackView hands this value to its control
        /// when this model is assigned to it.
        /// </summary>
        private IMultiCamEditorModel multiCamEditorModel;
        /// <summary>
        /// Public and static so the view factory can set it; it belongs to no single model
        /// instance.
        /// </summary>
        public static MultiCamTrackView _view;
        
        #region IEditorModel Implementation
        /// <summary>
        /// Human readable description of this particular instance
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string Description
        {
            get
            {
                return "MultiCamTrack Model";
            }
        }

        /// <summary>
        /// Shutdown this editor including its model
        /// </summary>
        /// <returns> true successful </returns>
        public override bool Shutdown()
        {            
            // Unregistering and clearing the view come before base shutdown, which runs last; true
            // is returned once it completes.
            TAUManager.UnregisterObject("MultiCamTrackModel");

            MemDebug.ShouldCollect(this, typeof(MultiCamTrackModel).Name, "MultiCamTrackModel");
            if( _view != null)
                _view = null;
            base.Shutdown();            
            return true;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        [ExcludeFromCodeCoverage]
        public MultiCamTrackModel()
        {
        }
        #endregion

        #region IMultiCamTrackModel Implementation
        #region Properties
        /// <summary>
        /// Gets or sets the multi-cam editor model attached to this track model.
        /// </summary>
        public IMultiCamEditorModel MultiCamEditorModel
        {
            get
            {
                return multiCamEditorModel;
            }
            set
            {
                multiCamEditorModel = value;
            }
        }
        #endregion

        private void SetEditorName(string MultiCamName)
        {
            // Only an exactly empty name gets the placeholder title; a null name takes the else
            // branch and yields "MultiCamTrack: " with nothing after it.
            if (MultiCamName == string.Empty)
            {
                this.Name = "MultiCamTrack: New MultiCamTrack";
            }
            else
            {
                this.Name = "MultiCamTrack: " + MultiCamName; // sets the editor window title
            }
        }

        #endregion
        public void AddObject(object objectData)
        {
            if (_view != null)
            {
                _view.AddObject(objectData);
            }

        }
    }
}
