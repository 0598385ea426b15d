/*
 * Plays a DVD project document as a title playee. The constructor records which menu is selected
 * and whether any menu page or bucket sequence carries stereoscopic video. It walks the project's
 * menus, then its buckets, and reads each one's video source info at time zero. Those results stay
 * fixed in two fields that SelectedMenuUID and Has3DContent report. The render mode is kept in a
 * field and sent to the engine both when it is set and after each Update that returns true.
 */
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal partial class CDVDPlayee : CIMGTitlePlayee, Braveren.TaltaNia.IDVDPlayee
{
    private bool _has3DContent;

    private uint? _selectedMenuUID;

    private IMGMode _renderMode;

    public CDVDPlayee(NGID clipId)
        : base(clipId)
    {
        // Set just before each normal exit. If anything throws first, the finally block disposes
        // the base part before the exception leaves the constructor.
        bool constructed = false;
        try
        {
            _selectedMenuUID = null;
            _has3DContent = false;
            IDocumentManager document_manager = PublicInterface.Get<IDocumentManager>();
            // A missing document manager, a missing document or a root that is not a DVD project
            // are normal exits. In these cases the playee keeps no selected menu and no 3D
            // content, so the flag is set before returning.
            if (document_manager == null)
            {
                constructed = true;
                return;
            }

            IDocument document = document_manager.GetDocument(clipId.DocId);
            if (document == null)
            {
                constructed = true;
                return;
            }

            IQueryInterface @interface = document.GetObject(document.RootObjectId);
            if (!@interface.Is<IDVDProject>())
            {
                constructed = true;
                return;
            }

            IDVDProject dvdproj = @interface.As<IDVDProject>();
            uint menuCount = dvdproj.MenuCount;
            IDVDMenu selectedMenu;
            // The loop stops at the first selected menu, so menus after it are read neither for
            // selection nor for the 3D check.
            for (uint x = 0u; x < menuCount; ++x)
            {
                selectedMenu = dvdproj.GetMenu(x);
                if (selectedMenu != null)
                {
                    // The menu page's renderer object is asked for its video format at time zero.
                    // A missing object, or one that is not an IResolution, gives null through the
                    // null-conditional and is skipped.
                    IResolution resolution = document.GetObject(selectedMenu.PageRendererId)?.As<IResolution>();
                    if (resolution != null)
                    {
                        VideoSourceInfo info = default(VideoSourceInfo);
                        MTime time = new MTime(0.0);
                        if (resolution.GetVideoSourceInfo(time, out info) && info.VideoFormat.StereoscopicType.HasValue)
                        {
                            StereoscopicType stereoType = info.VideoFormat.StereoscopicType.Value;
                            // The flag is only ever set, never cleared, so a single stereoscopic
                            // menu or bucket is enough to mark the whole project.
                            if (stereoType != StereoscopicType.None)
                            {
                                _has3DContent = true;
                            }
                        }
                    }

                    if (selectedMenu.Selected)
                    {
                        _selectedMenuUID = selectedMenu.UID;
                        break;
                    }
                }
            }

            uint bucketCount = dvdproj.BucketCount;
            // Every bucket's sequence is checked with no early exit, even after 3D content has
            // already been found.
            for (uint i = 0u; i < bucketCount; ++i)
            {
                IDVDBucket bucket = dvdproj.GetBucket(i);
                if (bucket != null)
                {
                    IResolution resolution = document.GetObject(bucket.GetSequenceID())?.As<IResolution>();
                    if (resolution != null)
                    {
                        VideoSourceInfo info = default(VideoSourceInfo);
                        MTime time = new MTime(0.0);
                        if (resolution.GetVideoSourceInfo(time, out info) && info.VideoFormat.StereoscopicType.HasValue)
                        {
                            StereoscopicType stereoType = info.VideoFormat.StereoscopicType.Value;
                            if (stereoType != StereoscopicType.None)
                            {
                                _has3DContent = true;
                            }
                        }
                    }
                }
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                base.Dispose(true);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Update()
    {
        // The render mode is re-sent only when the base Update returns true; a false result leaves
        // the engine with the mode last sent.
        bool result = base.Update();
        if (result)
        {
            SetRenderMode();
        }

        return result;
    }

    public virtual uint? SelectedMenuUID => _selectedMenuUID;

    /// <summary>
    /// Set-only: the value is stored for later Updates and also sent to the engine at once.
    /// </summary>
    public virtual IMGMode RenderMode
    {
        set
        {
            _renderMode = value;
            SetRenderMode();
        }
    }

    /// <summary>
    /// Hands the render mode to the engine's renderer of the playee's object.
    /// </summary>
    private unsafe void SetRenderMode()
    {
        NativeMethods.SetIMGRenderMode(_viewObjectFrozen.W(), _renderMode);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CanHandle(NGID clipId)
    {
        IDocumentManager document_manager = PublicInterface.Get<IDocumentManager>();
        if (document_manager == null)
        {
            return false;
        }

        IDocument document = document_manager.GetDocument(clipId.DocId);
        if (document == null)
        {
            return false;
        }

        IQueryInterface @interface = document.GetObject((ID)clipId);
        return @interface.Is<IDVDProject>() ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetSelectedMenu(int ID)
    {
        uint? selectedMenuUID = (uint)ID;
        _selectedMenuUID = selectedMenuUID;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Has3DContent()
    {
        return _has3DContent;
    }
}
