/*
 * Base view for editors whose virtual members give inert defaults: no media rectangle, ease-in and
 * ease-out that return false, and a fixed EstoreLink of "Overview". Derived editor views override
 * these as needed.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>The base view for Editors</summary>
    public abstract class EditorView : View, IEditorView
    {
        #region Methods
        public virtual System.Windows.Rect? GetMediaRect()
        {
            return null;
        }

        public virtual bool EaseIn(int AnimationIndex, int Delay, bool bInitOnly, System.Windows.Rect? MediaRect)
        {
            return false;
        }

        public virtual bool EaseOut(int AnimationIndex, int Delay)
        {
            return false;
        }
        #endregion

        #region Properties
        /// <summary>ID of this Editor in Estore</summary>
        public virtual string EstoreLink
        {
            get { return "Overview"; }
        }
        #endregion
    }
}
