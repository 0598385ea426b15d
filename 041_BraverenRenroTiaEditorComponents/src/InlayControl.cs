/*
 * Displays media samples from a native player inside a WPF Image, using either a Direct3D surface
 * or a copied pixel buffer. PanoSample wraps a sample handle from CDC2Player.dll with view and
 * buffer calls. WPFInlay hooks CompositionTarget.Rendering through Activate. On each WPF frame it
 * fetches the current sample for the inlay's window handle and skips work when neither the render
 * time nor the sample's display tick has changed. Otherwise it updates the aspect ratio,
 * dispatches on buffer type and releases the sample. The public mBraverenInlay field must be
 * assigned before rendering or InitIopBitmap run, because they dereference it without a check.
 */
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    internal class PanoSample
    {
        private int _width; // In terms of pixels
        private int _height; // In terms of pixels
        private int _stride; // In terms of bytes
        private UInt64 _sampleID;
        [DllImport("CDC2Player.dll")]
        public static extern UInt64 InlayBuffer_CreateSample(int width, int height);

        [DllImport("CDC2Player.dll")]
        public static extern void InlayBuffer_Release(UInt64 pSample);

        [DllImport("CDC2Player.dll")]
        public static extern void InlayBuffer_SetView(UInt64 pSample, double pan, double tilt, double fov);

        [DllImport("CDC2Player.dll")]
        public static extern UInt64 InlayBuffer_GetBuffer(UInt64 pSample);

        [DllImport("CDC2Player.dll")]
        public static extern void InlayBuffer_ExtractView(ulong pSample, IntPtr pView, int width, int height);

        public PanoSample(int width, int height)
        {
            _width = width;
            _height = height;
            // Four bytes per pixel, so a 1920-pixel-wide sample has a 7680-byte row stride.
            _stride = _width * 4;
            _sampleID = PanoSample.InlayBuffer_CreateSample(width, height);
        }

        public void Release()
        {
            PanoSample.InlayBuffer_Release(_sampleID);
        }

        public void SetView(double pan, double tilt, double fov)
        {
            PanoSample.InlayBuffer_SetView(_sampleID, pan, tilt, fov);
        }

        public System.IntPtr GetBuffer()
        {
            // Casting through long keeps the 64-bit value bit for bit when converting the native
            // handle to an IntPtr.
            return (IntPtr)(long)InlayBuffer_GetBuffer(_sampleID);
        }

        public void ExtractView(IntPtr pView, int width, int height)
        {
            PanoSample.InlayBuffer_ExtractView(_sampleID, pView, width, height);
        }

        public int Width
        {
            get { return _width; }
        }
        public int Height
        {
            get { return _height; }
        }
        public int Stride
        {
            get { return _stride; }
        }
    }

    internal class WPFInlay //The interface to the Inlay system for the new WPF-DX9 implementation
    {
        private Boolean mbEnable;
        /// <summary>
        /// Setting this property also wires or unwires the rendering callback through Activate.
        /// </summary>
        public Boolean bEnable { get { return mbEnable; } set { mbEnable = value; Activate(mbEnable); } }
        private Size mInlaySize;
        public Size InlaySize { get { return mInlaySize; } set { mInlaySize = value; } }

        public BraverenInlay mBraverenInlay;
        private D3DImage mD3DImage;
        private IopBitmap mIopBitmap;
        /// <summary>
        /// Starts at the largest UInt32, so the first sample counts as new unless its display tick
        /// happens to equal this value.
        /// </summary>
        private UInt32 mLastSampleDisplayTime = 0xffffffff;
        private IntPtr mSurface;
        private TimeSpan mLastWPFRender;
        private Boolean mActive; //Is the D3DImage rendering pipeline active?

        /// <summary>
        /// Allows one redraw of a sample whose display tick is already shown; the rendering handler
        /// clears it once it has been used.
        /// </summary>
        public Boolean ForceUpdateOneFrame  {get; set;}

        public WPFInlay()
        {
            mD3DImage = new D3DImage();
            mD3DImage.IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
        }

        /// <summary>
        /// Replaces any existing bitmap with a 1x1 bitmap whose single 32-bit pixel is zero, makes
        /// it the image source and invalidates it so WPF redraws. An exception while writing the
        /// pixel is ignored.
        /// </summary>
        public void InitIopBitmap()
        {
            if (mIopBitmap != null)
                mIopBitmap.Dispose();

            mIopBitmap = new IopBitmap(1, 1, true);
            unsafe
            {
                try
                {
                    uint* pixel = (uint*)(void*)mIopBitmap.RawData;
                    *pixel = 0x00000000;
                }
                catch
                {
                }
            }
            mBraverenInlay.mWPFImage.Source = mIopBitmap.IoBitmap;
            mIopBitmap.IoBitmap.Invalidate();
        }
        public void Loaded()
        {
            // Removing the handler before adding it keeps exactly one subscription, even though
            // the constructor already subscribed and Loaded may run more than once. Delegate
            // removal matches on target and method, so a new delegate instance works.
            if (mD3DImage != null)
            {
                mD3DImage.IsFrontBufferAvailableChanged -= new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
                mD3DImage.IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
            }
            Activate(true);
        }

        public void Unloaded()
        {
            Activate(false);
            if (mD3DImage != null)
            {
                mD3DImage.IsFrontBufferAvailableChanged -= new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
            }
        }

        /// <summary>
        /// Call this method to Activate and enable to the D3DImage rendering.
        /// Once activated the updates will be invoked directly from the Windows rendering manager.
        /// In case the device is not currently acvailable the callback is postponed from the 
        /// construction time to the time user request for data.
        /// </summary>
        /// <param name="bActivate"></param>
        public void Activate(Boolean bActivate)
        {
            if (bActivate)
            {
                if (mActive) return;//Was already active, do not activate twice

                // A lost front buffer is first answered by recreating the D3DImage; rendering is
                // only hooked if the new image reports an available front buffer.
                if (!mD3DImage.IsFrontBufferAvailable)
                    ResetD3DImage(true);

                //Check for front buffer availability
                if (!mD3DImage.IsFrontBufferAvailable)
                    return;

                // Providing the rendering callback to the Windows rendering service
                CompositionTarget.Rendering += CompositionTarget_Rendering;
                // This flag prevents a second subscription to the static Rendering event, which
                // would run the frame handler twice per frame.
                mActive = true;
            }
            else
            {
                if (!mActive) return;//Was already inactive

                // Unwiring the rendering callback so the service will not call us
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                mActive = false;
            }
        }

        /// <summary>
        /// Unhooks rendering, rebuilds the D3DImage and then tries to hook rendering again;
        /// Activate(true) stays inactive if the front buffer is still unavailable.
        /// </summary>
        private void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Activate(false);
            ResetD3DImage(true);
            /*
             * In case the front buffer become available again start to
             * force a new update and then Activate again the rendering service
             */
            Activate(true);
        }

        /// <summary>
        /// In case of an error of lost device we need to recreate the surface
        /// </summary>
        /// <param name="bHard">In case we want to recreate the D3DImage and rewire the FrontBufferAvailableChanged event</param>
        public void ResetD3DImage(Boolean bHard)
        {
            // SetBackBuffer requires the image to be locked. Clearing mSurface makes the next
            // UpdateD3DImage see a changed surface and attach it again.
            mD3DImage.Lock();
            mD3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9,  IntPtr.Zero);
            mSurface = IntPtr.Zero;
            mD3DImage.Unlock();
            if (bHard)
            {
                mD3DImage.IsFrontBufferAvailableChanged -= new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
                // The Image keeps showing the old D3DImage until UpdateD3DImage notices that the
                // source differs and swaps in this new one.
                mD3DImage = new D3DImage();
                mD3DImage.IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
            }
        }

        /// <summary>
        /// This function use the special native interface of D3DImage to draw the buffer (texture is in this implementation).
        /// </summary>
        /// <param name="sample">The specific sample object to be displayed</param>
        /// <returns>True if was successful</returns>
        public Boolean UpdateD3DImage(InlaySample sample)
        {
            ResDebug.wPrintf((uint)wPrintfModule.UserModule0, (uint)UserLevel.INLAY_LOG, "Inlay - Update sample - WPF-DX9 \n");

            // While the INLAY_BREAK debug level is active, success is reported without drawing
            // anything.
            if (ResDebug.Is_wPrintf_User_Level_Active((uint)wPrintfModule.UserModule0, (uint)UserLevel.INLAY_BREAK))
            {
                return true;
            }
            IntPtr sur = sample.GetD3DDisplaySurface();
            if (sur == IntPtr.Zero)
                return false;

            Boolean badSurface = false; // Was the device lost and the new surface should be rejected

            UInt32 esW = sample.GetWidth();
            UInt32 esH = sample.GetHeight();
            // Reassigning the source covers a switch back from the bitmap path and a D3DImage
            // recreated by a hard reset.
            if (mBraverenInlay.mWPFImage.Source != mD3DImage)
            {
                mBraverenInlay.mWPFImage.Source = mD3DImage;
            }
            mD3DImage.Lock();
            // The back buffer is set only when the native surface pointer changes. If
            // SetBackBuffer throws, the dirty rect is skipped, the lock is still released and the
            // method still returns true.
            if (mSurface != sur)
            {
                try
                {
                    mD3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, sur);
                    mSurface = sur;
                }
                catch
                {
                    ResDebug.wPrintf((uint)wPrintfModule.UserModule0, (uint) UserLevel.INLAY_LOG, "Inlay - Update sample - WPF-DX9 fail\n");
                    badSurface = true;
                }
            }
            if (!badSurface)
            {
                // Marks the whole image as changed, but only once a back buffer gives the image a
                // non-zero size; AddDirtyRect must run while the image is locked.
                if (mD3DImage.Width != 0.0 && mD3DImage.Height != 0.0)
                    mD3DImage.AddDirtyRect(new Int32Rect(0, 0, mD3DImage.PixelWidth, mD3DImage.PixelHeight));
            }

            mD3DImage.Unlock();

            return true;
        }
        /// <summary>
        /// Copies the sample's pixels into a bitmap shown by the Image. The existing bitmap is kept
        /// only while it is still the image source and matches the sample's size. For example, the
        /// 1x1 bitmap from InitIopBitmap meets a 1280x720 sample, so it is disposed and a 1280x720
        /// bitmap is created.
        /// </summary>
        public Boolean UpdateIopBitmap(InlaySample sample)
        {
            ResDebug.wPrintf((uint)wPrintfModule.UserModule0, (uint)UserLevel.INLAY_LOG, string.Format("WPFInlay({0}) - Update sample - WPF-IoBitmap \n",mBraverenInlay.hWnd));

            if (ResDebug.Is_wPrintf_User_Level_Active((uint)wPrintfModule.UserModule0, (uint)UserLevel.INLAY_SKIP))
            {
                return true;
            }
            UInt32 esW = (UInt32)sample.GetWidth();
            UInt32 esH = (UInt32)sample.GetHeight();
            // The else-if pairs with the inner if, so the size comparison runs when the image is
            // null or already shows this bitmap.
            if (mIopBitmap != null)                
                if (mBraverenInlay.mWPFImage != null && mBraverenInlay.mWPFImage.Source != mIopBitmap.IoBitmap)
                {
                    mIopBitmap.Dispose();
                    mIopBitmap = null;
                }
                else if (mIopBitmap.Width != esW || mIopBitmap.Height != esH)
                {
                    mIopBitmap.Dispose();
                    mIopBitmap = null;
                }
            
            if (mIopBitmap == null)
            {
                mIopBitmap = new IopBitmap((int)esW, (int)esH, false);
                mBraverenInlay.mWPFImage.Source = mIopBitmap.IoBitmap;
            }

            try
            {
                // The copy uses the bitmap's own width, height and stride. An exception from the
                // copy is ignored, and the bitmap is still invalidated afterwards.
                sample.ReadBuffer(mIopBitmap.RawData, (int)mIopBitmap.Width, (int)mIopBitmap.Height, (int)mIopBitmap.Stride);
            }
            catch
            {
            }
            mIopBitmap.IoBitmap.Invalidate();

            // While INLAY_SAVE is active, each frame overwrites the same PNG file in the temp
            // folder with the displayed bitmap.
            if (ResDebug.Is_wPrintf_User_Level_Active((uint)wPrintfModule.UserModule0, (uint)UserLevel.INLAY_SAVE))
            {
                string fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UpdateIopBitmap_Display.png");

                using (var stream = new FileStream(fileName, FileMode.Create))
                {
                    BitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(mIopBitmap.IoBitmap));
                    encoder.Save(stream);
                }
            }
            if (mBraverenInlay.mWPFImage.Source != mIopBitmap.IoBitmap)
                mBraverenInlay.mWPFImage.Source = mIopBitmap.IoBitmap;
            return true;
        }


        /// <summary>
        /// Per-frame handler. The guard checks run in order: inactive or no front buffer, a render
        /// time already handled, JobID zero when ClearOnZeroJobID is set, and no current sample.
        /// Any of these returns without changing the recorded tick or render time.
        /// </summary>
        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            IntPtr hwnd = mBraverenInlay.hWnd;

            if (!mActive || !mD3DImage.IsFrontBufferAvailable)
                return;
            // WPF can raise Rendering more than once with the same RenderingTime, and comparing it
            // with the last handled time skips the repeats; a null argument counts as time zero.
            TimeSpan renderTime = e != null ? ((System.Windows.Media.RenderingEventArgs)e).RenderingTime : new TimeSpan(0);
            if (mLastWPFRender == renderTime)
                return;

            if (mBraverenInlay.ClearOnZeroJobID && mBraverenInlay.JobID == 0)
                return;

            InlaySample sample = InlayConnector.GetCurrentMediaSample(mBraverenInlay.hWnd);

            if (sample == null) //No new media - do not update
            {
                ResDebug.wPrintf((UInt32)wPrintfModule.UserModule0, (UInt32)UserLevel.INLAY_ERR, "Inlay - Update sample - NO UPDATE DUE TO NO SAMPLE \n");
                return;
            }

            // A sample whose display tick equals the last one shown is released and skipped,
            // unless ForceUpdateOneFrame is set. In that case the flag is consumed and the frame
            // is drawn again.
            UInt32 displayTick = sample.GetDisplayTickCount();
            if (mLastSampleDisplayTime == displayTick)
            {
                if(ForceUpdateOneFrame)
                {
                    ForceUpdateOneFrame = false;
                } else
                {
                    sample.Release();
                    return; //the current sample is already displayed -> nothing new to show
                }
            }
            // A non-zero aspect from the sample is applied first, then a non-zero
            // SpecialAspectRation from the player model overrides it; for example, 1.78 from the
            // sample and 2.35 from the model leave 2.35.
            double aspect = sample.GetDisplayAspect();
            if (aspect != 0.0)
                mBraverenInlay.InternalAspectRatio = aspect;

            BasePlayerModel dataContextModel = mBraverenInlay.DataContext as BasePlayerModel;

            if (dataContextModel != null)
            {
                double specialAspect = dataContextModel.SpecialAspectRation;
                if (specialAspect != 0.0)
                    mBraverenInlay.InternalAspectRatio = specialAspect;
            }

            ResDebug.wPrintf((uint)wPrintfModule.UserModule1, 0x2, "Update Inlay\r\n");
            // This GetType is the sample's own buffer-type query. Mode1 draws through the D3D
            // surface and Mode2 through a pixel copy, while Mode3 and any other value draw nothing
            // but still record the tick and render time below.
            switch (sample.GetType())
            {
                case InlaySample.BufferType.BufferTypeMode1:
                    UpdateD3DImage(sample);
                    break;
                case InlaySample.BufferType.BufferTypeMode2:
                    UpdateIopBitmap(sample);
                    break;
                case InlaySample.BufferType.BufferTypeMode3:
                    break;
                default:
                    break;
            }
            BasePlayerModel model = mBraverenInlay.DataContext as BasePlayerModel;
            // Any handled sample ends a pending seek on the player.
            if (model != null && model.Player != null && model.Player.IsSeeking)
                model.Player.IsSeeking = false;

            // These are recorded only after a sample has been handled, so every earlier return
            // leaves the next frame free to try again.
            mLastSampleDisplayTime = displayTick;
            mLastWPFRender = renderTime;
            sample.Release();
            sample = null;
        }
    }
}
