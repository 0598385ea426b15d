namespace Cyrofen.MyDVDApp.ViewModels.ViewModels
{
    public partial class TrimModel
    {
        /// <summary>
        /// Keeps the play state and the position shown in step with the graph: each graph event
        /// refreshes them.
        /// </summary>
        private void BindingGraphManagerHandlerEvent()
        {
            m_pGraphManager.GraphEvent += (graphType, graphEvent, param1, param2) =>
            {
                RefreshModelProperty();
                OnPropertyChanged("MediaPlayState");
            };
        }
    }
}
