using System.Windows.Input;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One transition offered in a clip's transition menu: its asset database record id and
    /// name, and the command that puts it on the clip. The command takes the transition's
    /// IDbObject as its parameter.
    /// </summary>
    public class TransitionItem
    {
        private readonly uint _id;
        private readonly string _displayName;
        private readonly ICommand _command;

        public TransitionItem(uint id, string displayName, ICommand command)
        {
            _id = id;
            _displayName = displayName;
            _command = command;
        }

        public uint Id
        {
            get { return _id; }
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public ICommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// The parameter for Command: the transition's asset database object.
        /// </summary>
        public IDbObject CommandParameter
        {
            get
            {
                IAssetDbQuery query = Braveren.AppFramework.PublicInterface.Get<IAssetDbQuery>();
                return query != null ? query.GetDbObject(_id) : null;
            }
        }
    }
}
