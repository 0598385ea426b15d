namespace Braveren.AppFramework.WPF
{
    public delegate void ModelShuttingDownEventHandler(object sender, ModelShuttingDownEventArgs e);
}
