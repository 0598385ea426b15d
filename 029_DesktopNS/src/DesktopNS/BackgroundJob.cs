/*
 * Holds one background job's id, category and options, plus the progress fields a job list binds
 * to. Id, Category and Options change only through Init, which sends no change notification.
 * ProgressValue, ProgressText and Description raise PropertyChanged under their own name on every
 * set, even when the value is unchanged.
 */
namespace DesktopNS
{
    using System.ComponentModel;
    using Braveren.RenroTia.Api;

    public class BackgroundJob : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields
        /// <summary>
        /// Progress value, progress text and description start at 0 and null until a setter runs.
        /// </summary>
        private double _progressValue;
        private string _progressText;
        private string _description;
        private int _id;
        private string _category;
        private BackgroundJobOptions _options;
        #endregion Fields
        #region Constructors

        public BackgroundJob(int id, string category, BackgroundJobOptions options)
        {
            Init(id, category, options);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Lets a display reuse an existing job under a new id and new options. Nothing is
        /// notified, so bindings to Id, Category or Options do not refresh.
        /// </summary>
        public void Init(int id, string category, BackgroundJobOptions options)
        {
            _id = id;
            _options = options;
            _category = category;
        }

        #endregion Public Methods

        #region Public Properties

        public int Id
        {
            get { return _id; }
        }

        public double ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                _progressValue = value;
                Notify("ProgressValue");
            }
        }

        public string ProgressText
        {
            get
            {
                return _progressText;
            }
            set
            {
                _progressText = value;
                Notify("ProgressText");
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                Notify("Description");
            }
        }

        public BackgroundJobOptions Options
        {
            get { return _options;  }
        }

        public string Category
        {
            get { return _category; }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Raises PropertyChanged with the given property name and does nothing when no handler is
        /// attached.
        /// </summary>
        private void Notify(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion Private Methods
    }
}
