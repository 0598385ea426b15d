/*
 * Binds the camera settings of a 3D title and reports edits as a single CameraAttributeData event.
 * The settings are field of view, distance and one of six view directions. Assigning a camera
 * loads its values into the fields and, because no sender is passed, raises that event at once.
 * Later setter changes call UpdateData, which turns the direction into a unit vector along one
 * axis. Changes reported by other senders update Keyframe and reload the fields without raising
 * the event again.
 */
using System;
using Api;
using Title3DAdapter;
using Api.AttributesData;

namespace Attributepanel.ViewModels
{
    public class TitleCameraAttributeViewModel : ObservableObject, 
        ITitleCameraAttributeViewModel, 
        ITitleAttributeChangedEvent,
        ITitleAttributeChanged
    {
        #region Properties

        /// <summary>
        /// Front is the starting value, and LoadData keeps the previous direction when the camera's
        /// vector matches none of the six axes.
        /// </summary>
        CameraDirectionType _cameraDirection = CameraDirectionType.Front;
        public CameraDirectionType CameraDirection
        {
            set
            {
                if (_cameraDirection != value)
                {
                    _cameraDirection = value;

                    Notify("CameraDirection");

                    UpdateData();
                }
            }

            get
            {
                return _cameraDirection;
            }
        }

        Title3DCamera _title3DCamera;
        public Title3DCamera Title3DCamera
        {
            set
            {
                if (_title3DCamera != value)
                {
                    _title3DCamera = value;

                    // Assigning a different camera loads its values and, with no sender, raises
                    // the camera event; assigning the same reference does nothing.
                    LoadData();
                }
            }
            get
            {
                return _title3DCamera;
            }
        }

        /// <summary>
        /// The limit properties are read live from the camera on each get and return 0 without one;
        /// LoadData notifies them so bound ranges refresh.
        /// </summary>
        public float CameraLenMinValue
        {
            get
            {
                if (Title3DCamera != null)
                {
                    return Title3DCamera.GetMinFovy();
                }

                return 0;
            }
        }

        public float CameraLenMaxValue
        {
            get
            {
                if (Title3DCamera != null)
                {
                    return Title3DCamera.GetMaxFovy();
                }

                return 0;
            }
        }

        float _cameraLenValue;
        public float CameraLenValue
        {
            set
            {
                // None of the setters writes to Title3DCamera; UpdateData only reports all three
                // values through TitleAttributeChangedEvent.
                if (_cameraLenValue != value)
                {
                    _cameraLenValue = value;
                    Notify("CameraLenValue");

                    UpdateData();
                }
            }

            get
            {
                return _cameraLenValue;
            }
        }

        public float DistanceMinValue
        {
            get
            {
                if (Title3DCamera != null)
                {
                    return Title3DCamera.GetMinDistance();
                }

                return 0;
            }
        }

        public float DistanceMaxValue
        {
            get
            {
                if (Title3DCamera != null)
                {
                    return Title3DCamera.GetMaxDistance();
                }

                return 0;
            }
        }

        float _distanceValue;
        public float DistanceValue
        {
            set
            {
                if (_distanceValue != value)
                {
                    _distanceValue = value;
                    Notify("DistanceValue");

                    UpdateData();
                }
            }

            get
            {
                return _distanceValue;
            }
        }

        public event EventHandler<TitleAttributeChangedEventArgs> TitleAttributeChangedEvent;

        /// <summary>
        /// Set only by TitleAttributeChanged, at 0 or above; nothing else in this class reads it.
        /// </summary>
        public double Keyframe { get; private set; }
        #endregion

        #region Methods

        public TitleCameraAttributeViewModel(Title3DCamera title3DCamera)
        {
            // Assigning through the property loads a non-null camera and raises its values at
            // once; a null camera leaves the defaults and raises nothing.
            Title3DCamera = title3DCamera;
        }
        #endregion

        #region 实现ITitleAttributeChanged接口
        /// <summary>
        /// 实现ITitleAttributeChanged接口
        /// </summary>
        public void TitleAttributeChanged(object sender, TitleAttributeChangedEventArgs e)
        {
            if (sender != this)
            {
                // ChangedValue must be a boxed double or the unboxing throws; negative values
                // clamp to 0.
                Keyframe = (double)e.ChangedValue < 0 ? 0 : (double)e.ChangedValue;

                // Passing the sender makes LoadData skip its final UpdateData, so an incoming
                // change is not echoed back as a new event.
                LoadData(sender);
            }
        }
        #endregion

        void UpdateData()
        {
            // Without a camera nothing is raised, even though the setter has already changed the
            // field.
            if (Title3DCamera != null)
            {
                var x = (float)0;
                var y = (float)0;
                var z = (float)0;
                // Each direction becomes a unit vector along one axis; Front gives (0, 0, -1) and
                // Back (0, 0, 1). A value not listed leaves (0, 0, 0).
                switch (CameraDirection)
                {
                    case CameraDirectionType.Left:
                        x = -1; y = 0; z = 0;
                        break;
                    case CameraDirectionType.Front:
                        x = 0; y = 0; z = -1;
                        break;
                    case CameraDirectionType.Bottom:
                        x = 0; y = -1; z = 0;
                        break;
                    case CameraDirectionType.Right:
                        x = 1; y = 0; z = 0;
                        break;
                    case CameraDirectionType.Back:
                        x = 0; y = 0; z = 1;
                        break;
                    case CameraDirectionType.Top:
                        x = 0; y = 1; z = 0;
                        break;
                }

                TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Camera, new CameraAttributeData()
                {
                    CameraLenValue = this.CameraLenValue,
                    DistanceValue = this.DistanceValue,
                    XDirection = x,
                    YDirection = y,
                    ZDirection = z
                }) );
            }
        }

        void LoadData(object sender = null)
        {
            if (Title3DCamera != null)
            {
                _cameraLenValue = Title3DCamera.GetFovy();
                _distanceValue = Title3DCamera.GetDistance();

                float x = 0, y = 0, z = 0;
                // The six checks use exact float equality, so a vector such as (0, 0, -0.999)
                // matches none, and _cameraDirection keeps its previous value.
                Title3DCamera.GetDirection(ref x, ref y, ref z);
                if (x == -1 && y == 0 && z == 0)
                {
                    _cameraDirection = CameraDirectionType.Left;
                }
                else if (x == 0 && y == 0 && z == 1)
                {
                    _cameraDirection = CameraDirectionType.Back;
                }
                else if (x == 0 && y == -1 && z == 0)
                {
                    _cameraDirection = CameraDirectionType.Bottom;
                }
                else if (x == 1 && y == 0 && z == 0)
                {
                    _cameraDirection = CameraDirectionType.Right;
                }
                else if (x == 0 && y == 0 && z == -1)
                {
                    _cameraDirection = CameraDirectionType.Front;
                }
                else if (x == 0 && y == 1 && z == 0)
                {
                    _cameraDirection = CameraDirectionType.Top;
                }

                // The limits come from the camera, so they are notified here along with the loaded
                // values.
                Notify("CameraLenMinValue");
                Notify("CameraLenMaxValue");
                Notify("DistanceMinValue");
                Notify("DistanceMaxValue");

                Notify("CameraLenValue");
                Notify("DistanceValue");
                Notify("CameraDirection");
            }

            // Only loads without a sender, such as assigning a camera, send the values out as an
            // event; with a null camera this still runs, but UpdateData raises nothing.
            if (sender == null)
            {
                UpdateData();
            }
        }
    }
}
