using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  /// <summary>
  /// Menu model for one clip's fade-in or fade-out. Its three transition lists are built on first
  /// read and cached until Refresh clears them.
  /// </summary>
  public class ClipTransitionMenuModel : Model, IClipTransitionMenuModel, IBaseClipContextMenuModel, IModel, INotifyPropertyChanged
  {
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="clipModel">ClipModel of the clip to which the menu commands will act</param>
    /// <param name="transitionType">whether this is a fade in or a fade out</param>
    public ClipTransitionMenuModel(ISequenceClipModel clipModel, TransitionType transitionType)
    {
      _clipModel = clipModel;
      _transitionType = transitionType;

      _editTransitionCommand = new ModelCommand(ExecuteEditTransition, CanExecuteEditTransition);
      _copyTransitionCommand = new ModelCommand(ExecuteCopyTransition, CanExecuteCopyTransition);
      _removeTransitionCommand = new ModelCommand(ExecuteRemoveTransition, CanExecuteRemoveTransition);
      _rippleTransitionCommand = new ModelCommand(ExecuteRippleTransition, CanExecuteRippleTransition);
      _findSourceTransitionCommand = new ModelCommand(ExecuteFindSourceTransition, CanExecuteFindSourceTransition);
      _replaceTransitionCommand = new ModelCommand(ExecuteReplaceTransition, CanExecuteReplaceTransition);
    }

    #endregion

    #region Properties
    /// <summary>
    /// gets the sequence clip executing in this model
    /// </summary>
    public ISequenceClipModel ClipModel
    {
      get
      {
        return _clipModel;
      }
      set
      {
        // A null clip skips Refresh, so cached lists and command states stay as they were, but
        // PropertyChanged is still raised.
        _clipModel = value;
        if (_clipModel != null)
        {
          Refresh();
        }

        OnPropertyChanged("ClipModel");
      }
    }

    private void Refresh()
    {
      // The caches must be cleared before the notifications below, or bindings that re-read the
      // lists would get the previous clip's items.
      _dissolveTransitionList = null;
      _topRatedTransitionList = null;
      _recentTransitionList = null;

      // Every CanExecute depends on the clip and the transition type, so bound controls must query
      // them again.
      _editTransitionCommand.OnCanExecuteChanged();
      _copyTransitionCommand.OnCanExecuteChanged();
      _removeTransitionCommand.OnCanExecuteChanged();
      _rippleTransitionCommand.OnCanExecuteChanged();
      _findSourceTransitionCommand.OnCanExecuteChanged();
      _replaceTransitionCommand.OnCanExecuteChanged();

      OnPropertyChanged("DissolveTransitionList");
      OnPropertyChanged("TopRatedTransitionList");
      OnPropertyChanged("RecentTransitionList");
    }

    private bool IsClipModelValid
    {
      // A null ClipModel counts as invalid.
      get { return ClipModel != null && ClipModel.Sequence != null && ClipModel.Track != null; }
    }

    /// <summary>
    /// gets/sets whether this is a fade in or a fade out
    /// </summary>
    public TransitionType TransitionType
    {
      get
      {
        return _transitionType;
      }
      set
      {
        // An unchanged value skips the refresh and the notification.
        if (_transitionType != value)
        {
          _transitionType = value;
          if (_clipModel != null)
          {
            Refresh();
          }

          OnPropertyChanged("TransitionType");
        }
      }
    }

    /// <summary>
    /// Builds the list of dissolve transitions by:<br/>
    /// 1) obtaining the IDs of the standard dissolve transitions<br/>
    /// 2) for each ID, obtaining its DbRecord and constructing a TransitionItem<br/>
    /// 3) returning the list
    /// </summary>
    /// <returns>returns a list TransitionItems</returns>
    private IEnumerable<TransitionItem> CreateDissolveTransitionList()
    {
      // Returns null for a clip with no sequence or track. The getter then caches null, which
      // means "not built", so each later read tries again.
      if (IsClipModelValid == false)
      {
        return null;
      }

      IList<TransitionItem> transitions = new List<TransitionItem>();

      //
      //  Get hold of the IAssetDbQuery interface and a list of our ID's
      //
      IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
      IList<uint> ids = AssetDbHelper.GetStandardDissolveTransitions();

      foreach (uint id in ids)
      {
        // IDs whose DbObject has no record are skipped, so the list can be shorter than the ID
        // list or empty.
        DbRecord record = assetDbQuery.GetDbObject(id).Record;
        if (record != null)
        {
          // Every item shares ReplaceTransitionCommand, which only runs when its parameter is an
          // IDbObject.
          transitions.Add(new TransitionItem(record.Id, record.DisplayName, this.ReplaceTransitionCommand));
        }
      }
      return transitions;
    }

    /// <summary>
    /// Builds the list of top rated transitions by:<br/>
    /// 1) obtaining the IDs of the top rated transitions<br/>
    /// 2) for each ID, obtaining its DbRecord and constructing a TransitionItem<br/>
    /// 3) returning the list
    /// </summary>
    /// <returns>returns a list TransitionItems</returns>
    private IEnumerable<TransitionItem> CreateTopRatedTransitionList()
    {
      if (IsClipModelValid == false)
      {
        return null;
      }

      IList<TransitionItem> transitions = new List<TransitionItem>();

      //
      //  Get hold of the IAssetDbQuery interface and a list of our ID's
      //
      IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
      IList<uint> ids = AssetDbHelper.GetTopRatedTransitions();

      foreach (uint id in ids)
      {
        DbRecord record = assetDbQuery.GetDbObject(id).Record;
        if (record != null)
        {
          transitions.Add(new TransitionItem(record.Id, record.DisplayName, this.ReplaceTransitionCommand));
        }
      }
      return transitions;
    }

    /// <summary>
    /// Builds the list of recent transitions by:<br/>
    /// 1) obtains the recent transition collection from the sequence model's OnGetRecentTransitionCollection()<br/>
    /// 2) for each of the clip IDs, obtains its DBRecord, then contructs a new TransitionItem to hold it<br/>
    /// 3) returns the list of transition items
    /// </summary>
    /// <returns>returns a list TransitionItems</returns>
    private IEnumerable<TransitionItem> CreateRecentTransitionList()
    {
      if (IsClipModelValid == false)
      {
        return null;
      }

      IList<TransitionItem> transitions = new List<TransitionItem>();

      //
      //  Get hold of the IAssetDbQuery interface
      //
      IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();

      //
      //  Obtain the recent transitions from the sequence model
      //
      IList<uint> ids = ClipModel.SequenceModel.OnGetRecentTransitionCollection();

      foreach (uint id in ids)
      {
        DbRecord record = assetDbQuery.GetDbObject(id).Record;
        if (record != null)
        {
          transitions.Add(new TransitionItem(record.Id, record.DisplayName, this.ReplaceTransitionCommand));
        }
      }
      return transitions;
    }

    /// <summary>
    /// returns the dissolve transition item list.
    /// </summary>
    public IEnumerable<TransitionItem> DissolveTransitionList
    {
      get
      {
        // A null result from the builder is not remembered, so the list is rebuilt on each read
        // until the clip becomes valid.
        if (_dissolveTransitionList == null)
        {
          _dissolveTransitionList = CreateDissolveTransitionList();
        }
        return _dissolveTransitionList;
      }
    }

    /// <summary>
    /// returns the top rated transition item list.
    /// </summary>
    public IEnumerable<TransitionItem> TopRatedTransitionList
    {
      get
      {
        if (_topRatedTransitionList == null)
        {
          _topRatedTransitionList = CreateTopRatedTransitionList();
        }
        return _topRatedTransitionList;
      }
    }

    /// <summary>
    /// returns the recent transition item list.
    /// </summary>
    public IEnumerable<TransitionItem> RecentTransitionList
    {
      get
      {
        if (_recentTransitionList == null)
        {
          _recentTransitionList = CreateRecentTransitionList();
        }
        return _recentTransitionList;
      }
    }
    #endregion

    #region EditTransition
    /// <summary>
    /// gets the transition editing command.
    /// </summary>
    public ICommand EditTransitionCommand
    {
      get { return _editTransitionCommand; }
    }

    private void ExecuteEditTransition(object parameter)
    {
      if (IsClipModelValid == false)
      {
        return;
      }

      ID[] ids = new ID[] {
              ClipModel.Sequence.ObjectId
            , ClipModel.Track.ObjectId
            , ClipModel.BaseClip.ObjectId
            };

      IObjectsInDocument objectsInDocument = new Braveren.RenroTia.Api.ObjectsInDocument(ClipModel.SequenceModel.Document, ids);
      // The clip is passed as its sequence, track and clip object IDs within the document.
      ClipModel.SequenceModel.OnTransitionEdit(objectsInDocument, TransitionType);

    }

    private bool IsMorphingTransition()
    {
      ITransition transition;
      if (TransitionType == TransitionType.FadeIn)
      {
        transition = ClipModel.Track.GetFadeIn(ClipModel.ClipIndex);
      }
      else
      {
        transition = ClipModel.Track.GetFadeOut(ClipModel.ClipIndex);
      }
      if (transition != null)
      {
        return transition.GetProperty(SourceCategories.Transition).ID.Operator.Equals(
            JalreVia.MorphingTransitionEffectGUID);
      }
      return false;
    }

    /// <summary>
    /// TransitionType.FadeIn maps to the clip's left transition and FadeOut to its right one. Any other
    /// value counts as unassigned.
    /// </summary>
    private bool IsMyTransitionAssigned
    {
      get
      {
        if (IsClipModelValid == false)
        {
          return false;
        }

        switch (TransitionType)
        {
          case TransitionType.FadeIn:
            return ClipModel.IsLeftTransitionAssigned;
          case TransitionType.FadeOut:
            return ClipModel.IsRightTransitionAssigned;
          default:
            return false;
        }
      }
    }

    private bool CanExecuteEditTransition(object parameter)
    {
      return IsMyTransitionAssigned;
    }
    #endregion

    #region CopyTransition
    /// <summary>
    /// gets the transition copying command.
    /// </summary>
    public ICommand CopyTransitionCommand
    {
      get { return _copyTransitionCommand; }
    }

    private void ExecuteCopyTransition(object parameter)
    {
      // There is no validity check here, so this depends on CanExecuteCopyTransition having
      // confirmed an assigned transition first.
      ClipModel.SequenceModel.DoEditAction(EditActions.CopyTransition, EditActionType.Apply,
          new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType));
    }

    private bool CanExecuteCopyTransition(object parameter)
    {
      if (FeatureService != null)
      {
        // The feature flag is raised as changed before it is read. Without a feature service, for
        // example when SequenceModel does not implement IFeatureService, the gate is skipped.
        FeatureService.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.NewReRender.ToString());

        // Copy is offered only while NewReRender is enabled.
        if (!FeatureService.IsFeatureEnabled[PixieFeatureenum.NewReRender.ToString()])
          return false;
      }

      return IsMyTransitionAssigned;
    }
    #endregion

    #region RemoveTransition

    /// <summary>
    /// gets the transition removal command:
    /// 1) sets the transition duration to zero through the sequence's SetTransitionDuration edit action
    /// </summary>
    public ICommand RemoveTransitionCommand
    {
      get { return _removeTransitionCommand; }
    }

    private void ExecuteRemoveTransition(object parameter)
    {
      // Removal sets the transition's duration to zero rather than deleting an object.
      ClipModel.SequenceModel.DoEditAction(
          EditActions.SetTransitionDuration,
          EditActionType.Apply,
          new EditActionParameterSetTransitionDuration(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType, new MTime(0d)));
    }

    private bool CanExecuteRemoveTransition(object parameter)
    {
      return IsMyTransitionAssigned;
    }
    #endregion

    #region RippleTransition
    /// <summary>
    /// gets the transition rippling command:
    /// 1) asks the sequence to ripple this transition
    /// </summary>
    public ICommand RippleTransitionCommand
    {
      get { return _rippleTransitionCommand; }
    }

    private void ExecuteRippleTransition(object parameter)
    {
      // Ripple uses the same parameter type as copy: clip index, track index and fade side.
      ClipModel.SequenceModel.DoEditAction(EditActions.RippleTransition, EditActionType.Apply,
          new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType));
    }

    private bool CanExecuteRippleTransition(object parameter)
    {
      if (FeatureService != null)
      {
        // Ripple is gated on the same NewReRender flag as copy, and then also on the sequence
        // model's own CanDoEditAction check.
        FeatureService.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.NewReRender.ToString());

        if (!FeatureService.IsFeatureEnabled[PixieFeatureenum.NewReRender.ToString()])
          return false;
      }

      return IsClipModelValid && ClipModel.SequenceModel.CanDoEditAction(EditActions.RippleTransition,
          EditActionType.Apply, new EditActionParameterCopyTransition(ClipModel.ClipIndex, ClipModel.TrackIndex, TransitionType)).CanDo;
    }
    #endregion

    #region FindSourceTransition
    /// <summary>
    /// gets the find source transition command.
    /// </summary>
    public ICommand FindSourceTransitionCommand
    {
      get { return _findSourceTransitionCommand; }
    }

    private void ExecuteFindSourceTransition(object parameter)
    {
      // Any TransitionType other than In resolves to the fade-out.
      ITransition transition = TransitionType == TransitionType.FadeIn ? ClipModel.Track.GetFadeIn(ClipModel.ClipIndex)
                                                                   : ClipModel.Track.GetFadeOut(ClipModel.ClipIndex);
      ClipModel.SequenceModel.OnNavigateToDbGuid(SequenceHelper.GetTransitionGuid(transition), MTime.Unassigned);
    }

    private bool CanExecuteFindSourceTransition(object parameter)
    {
      return IsMyTransitionAssigned;
    }
    #endregion

    #region ReplaceTransition
    /// <summary>
    /// gets the transition replace command.
    /// </summary>
    public ICommand ReplaceTransitionCommand
    {
      get { return _replaceTransitionCommand; }
    }

    private void ExecuteReplaceTransition(object parameter)
    {
      // A replacement is done as a clip insert, using a drag/drop data object that holds the
      // chosen DbObject and asks for its default duration.
      DataObject dataObject = new DataObject();
      dataObject.SetData(DragDropFormats.DbObjectList, new List<IDbObject> { ((IDbObject)parameter) });
      dataObject.SetData(DragDropFormats.InsertClipHint, "UseDefaultDuration");

      // One frame of the sequence's video format is used as the step and as the grid for
      // alignment.
      double degenerativeLength = (double)ClipModel.SequenceModel.VideoFormat.FrameLength;

      MTime fadeInStartTime = ClipModel.Track.GetRecIn(ClipModel.ClipIndex);
      MTime fadeOutEndTime = fadeInStartTime + ClipModel.Track.GetDuration(ClipModel.ClipIndex);

      MTime startTime = fadeInStartTime;
      if (TransitionType == TransitionType.FadeOut)
      {
        // A fade-out starts one frame before the clip's end, aligned to the frame length. For
        // example, rec-in 10 + duration 5 gives an end of 15, and with a 0.04 frame length the
        // start is 14.96 before Align.
        startTime = new MTime((double)(fadeOutEndTime - (MTime)degenerativeLength)).Align(degenerativeLength);
      }

      ClipModel.SequenceModel.DoEditAction(EditActions.ClipInsert, EditActionType.Apply,
        new EditActionParameterClipInsert(ClipModel.TrackIndex, dataObject, (double)startTime, false,
          false, false, false, false, false));
    }

    private bool CanExecuteReplaceTransition(object parameter)
    {
      // Execute casts the parameter to IDbObject, so anything else disables the command.
      if (parameter is IDbObject == false)
      {
        return false;
      }

      if (IsClipModelValid == false)
      {
        return false;
      }

      // Clips on a protected track cannot have their transition replaced.
      if (ClipModel.Sequence.IsTrackProtected(ClipModel.TrackIndex))
      {
        return false;
      }

      return true;
    }

    public IFeatureService FeatureService
    {
      get
      {
        // Returns null when there is no clip, or when its SequenceModel does not implement
        // IFeatureService. In that case the NewReRender gates allow the command.
        IFeatureService featureService = null;
        if (ClipModel != null)
        {
          featureService = ClipModel.SequenceModel as IFeatureService;
        }
        return featureService;
      }
    }


    #endregion

    #region Instance Variables

    private readonly ModelCommand _editTransitionCommand;
    private readonly ModelCommand _copyTransitionCommand;
    private readonly ModelCommand _removeTransitionCommand;
    private readonly ModelCommand _rippleTransitionCommand;
    private readonly ModelCommand _findSourceTransitionCommand;
    private readonly ModelCommand _replaceTransitionCommand;

    private ISequenceClipModel _clipModel;
    private TransitionType _transitionType;
    private IEnumerable<TransitionItem> _dissolveTransitionList;
    private IEnumerable<TransitionItem> _topRatedTransitionList;
    private IEnumerable<TransitionItem> _recentTransitionList;

    #endregion
  }
}
