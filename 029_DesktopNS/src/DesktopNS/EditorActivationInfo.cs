/*
 * Plain data holder of public fields describing how an editor is activated; nothing in this class
 * reads or checks them.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.ElrenoServices;

namespace DesktopNS
{
    class EditorActivationInfo
    {
        public object objData;
        public string hint;
        public bool bModal;
        public IModel contextNavigationModel;
        public bool shutdownContextNavigationModel; 
        public ICommandSequence ParentCommandSequence;        
    }
}
