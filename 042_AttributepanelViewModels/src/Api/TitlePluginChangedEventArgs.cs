using System;

namespace Api
{
    /// <summary>
    /// A plug-in of a title was chosen or changed; ChangedValue holds its PluginData.
    /// </summary>
    public class TitlePluginChangedEventArgs : EventArgs
    {
        public TitlePluginChangedEventArgs(TitlePluginTypeChangedAction action, TitlePluginType pluginType, object changedValue)
        {
            Action = action;
            PluginType = pluginType;
            ChangedValue = changedValue;
        }

        public TitlePluginTypeChangedAction Action { get; private set; }

        public TitlePluginType PluginType { get; private set; }

        public object ChangedValue { get; private set; }
    }
}
