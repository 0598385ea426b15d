/*
 * Carries a save-dialog request's folder, filter and file name, plus a Success flag that stays
 * false unless a handler sets it.
 */
using System;



namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public class SaveDialogEventArgs : EventArgs
    {
        public string DefaultFolder { get; set; }
        public string Filter { get; set; }
        public string FileName { get; set; }
        public bool Success {
            get { return _success; } 
            set { _success = value; }
        } 
        bool _success = false;
    } 
}
