/*
 * Singleton that answers feature-enabled questions by feature name. It parses the name into
 * PixieFeatureenum and asks an IPixieHandler that it fetches lazily from PublicInterface. Through
 * INotifyPropertyChanged and its string indexer, bindings can watch a single feature, and
 * RaiseFeaturePropertyChanged prompts them to read it again.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.ElromexTools
{
    public sealed class PixieHelper : IPixieHelper, IPublicInterface, System.ComponentModel.INotifyPropertyChanged
    {
        private static readonly PixieHelper _instance = new PixieHelper();

        private IPixieHandler _pixie;

        private PixieHelper()
        {
        }

        private static PixieFeatureenum GetPixieEnum(string name)
        {
            PixieFeatureenum r;
            // An unknown name throws instead of reading as disabled, so a misspelled feature name
            // surfaces at once.
            if(!PixieFeatureenum.TryParse(name, out r))
                throw new System.Data.InvalidExpressionException(string.Format("Not valid enum name {0}", name));
            return r;
        }

        public static PixieHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Get Pixie feature access by *string*
        /// </summary>
        /// <param name="name">Pixie Feature name</param>
        /// <returns>Pixie feature access value</returns>
        public bool this[string name]
        {
            get
            {
                PixieFeatureenum feature = GetPixieEnum(name);
                
                 // The handler is looked up again on every read until one is found, and while none
                 // is available every feature reads as false.
                 if (_pixie == null)
                    _pixie = PublicInterface.Get<IPixieHandler>();
                return (_pixie != null) ? _pixie.IsFeatureEnabled(feature) : false;
            }
        }


        public void RaiseFeaturePropertyChanged(string featureEnumName)
        {
            GetPixieEnum(featureEnumName); // throws an exception if not a valid name
            // The validation above runs first, so an invalid name throws and nothing is raised; a
            // valid name Foo is announced as "[Foo]".
            OnPropertyChanged(string.Format("[{0}]", featureEnumName));
        }

        public string Description
        {
            get { return "Pixie Helper"; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var h = PropertyChanged;
            if (h != null)
                h(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
