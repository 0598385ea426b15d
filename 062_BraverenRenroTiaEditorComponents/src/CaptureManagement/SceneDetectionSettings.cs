/*
 * Holds scene-detection options (the chosen method, an interval that defaults to 20, and the
 * methods a source supports) and falls back to a supported method when the requested one is not
 * supported.
 */
using System.Collections.Generic;
using Braveren.RenroTia.Api.CyriRel;

namespace Braveren.RenroTia.EditorComponents.Import.CaptureManagement
{
    public class SceneDetectionSettings
    {
        private List<SceneDetectMethod> _supportedMethods = new List<SceneDetectMethod>();

        public SceneDetectionSettings()
        {
            Interval = 20;
        }
       
        public List<SceneDetectMethod> SupportedMethods
        {
            get { return _supportedMethods; }
            set
            {
                // A null assignment is ignored, so the list is never null and the Count checks
                // below always work.
                if (value != null)
                    _supportedMethods = value;
            }
        }

        public SceneDetectMethod Method { get; set; }
        public int Interval { get; set; }

        /// <summary>
        /// Returns the requested method if it is supported, otherwise the first supported one, or
        /// None when the list is empty.
        /// </summary>
        public SceneDetectMethod GetDefaultSupportedMethod(SceneDetectMethod method)
        {
            if (_supportedMethods.Contains(method))
                return method;

            return _supportedMethods.Count > 0 ? _supportedMethods[0] : SceneDetectMethod.None;
        }

        public SceneDetectMethod DefaultMethod
        {
            get
            {
                return _supportedMethods.Count > 0 ? _supportedMethods[0] : SceneDetectMethod.None;
            }
        }
    }
}
