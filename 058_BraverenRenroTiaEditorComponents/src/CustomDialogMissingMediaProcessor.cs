/*
 * Shows the relink-missing-media view in a modal, borderless window owned by the main window and
 * returns the media the user relinked. Execute first moves itself onto the UI dispatcher. It then
 * adds the objects to the RelinkMissingMediaModel passed in, hosts the view that ModelViewManager
 * builds for that model, and reads the result only after the dialog closes.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class CustomDialogMissingMediaProcessor : IMissingMediaProcessor
    {
        private readonly RelinkMissingMediaModel _relinkModel;

        public CustomDialogMissingMediaProcessor(RelinkMissingMediaModel relinkModel)
        {
            _relinkModel = relinkModel;
        }

        public IDictionary<DbRecord, string> Execute(IEnumerable<IDbObject> objects)
        {
            // Ensure we are on the main thread
            if (!Application.Current.Dispatcher.CheckAccess())
                return Application.Current.Dispatcher.Invoke(new Func<IEnumerable<IDbObject>, IDictionary<DbRecord, string>>(Execute), objects) as IDictionary<DbRecord, string>;

            _relinkModel.AddMissingMedia(objects);
            var view = ModelViewManager.GetView(_relinkModel, new MvViewHint(MvExpertLevel.Intermediate));
            var window = new Window();
            window.MinHeight = 600;
            window.MinWidth = 700;
            window.ShowInTaskbar = false;
            window.Owner = Application.Current.MainWindow;
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.CanResizeWithGrip;
            window.Content = view.UIElement;
            view.Initialize(new MVCInfo());

            // ShowDialog blocks until the window closes, so RelinkedMediaObjects is read only
            // after the user has finished.
            window.ShowDialog();

            var relinkedMedia = _relinkModel.RelinkedMediaObjects;
            // The returned dictionary is the model's own RelinkedMediaObjects object, read before
            // Shutdown. A caller that clears it afterwards also clears the model's contents.
            view.Shutdown();

            return relinkedMedia;
        }
    }
}
