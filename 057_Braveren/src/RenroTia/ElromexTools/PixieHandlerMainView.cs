/*
 * Connects the pixie control to its model. The constructor creates the control and subscribes to
 * its two events, the Model setter stores the typed model and makes it the control's DataContext,
 * and Shutdown unsubscribes. Clearing empties the model's list, and registering runs one CPixie
 * session.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.Pixie;

namespace Braveren.RenroTia.ElromexTools
{
    public class PixieHandlerMainView : View
    {
        private PixieHandlerControl _userControl;
        private PixieHandlerMainModel _model;
        public PixieHandlerMainView()
        {
            _userControl = new PixieHandlerControl();
            _userControl.ClearErrors += this.OnClearPixie;
            _userControl.CallRegister += this.OnRegisterPixie;
        }
        public void OnClearPixie()
        {
            // Requires a PixieHandlerMainModel to have been set through Model first; any other
            // model type leaves _model null after the as-cast.
            _model.PixieList.Clear();
        }
        public void OnRegisterPixie()
        {
            // PixieInit comes first and PixieFree last, while Register is called only when
            // GetProductID reports success; the id filled in through ref is not used further here.
            CPixie nP = new CPixie ();
            nP.PixieInit ();
            string productId="";
            if (nP.GetProductID(ref productId))
            {
                nP.Register();
            }
            nP.PixieFree ();
        }
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override string ViewName
        {
            get { return "Pixie Handler View"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // The as-cast yields null for any other IModel type, yet the base still stores the
                // value and the control still binds to it.
                _model = value as PixieHandlerMainModel;
                _userControl.DataContext = Model;
            }
        }

        public override void Shutdown()
        {
            _userControl.ClearErrors -= OnClearPixie;
            _userControl.CallRegister -= OnRegisterPixie;
            base.Shutdown();
        }
    }
}
