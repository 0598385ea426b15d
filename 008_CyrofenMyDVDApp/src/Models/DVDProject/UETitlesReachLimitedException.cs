using System;
using System.Collections.Generic;

namespace Cyrofen.MyDVDApp.Models.DVDProject
{
    /// <summary>
    /// Carries one title change. ChangedAction, OldValue and NewValue are plain strings, so their
    /// meaning is set by whoever raises the event.
    /// </summary>
    public sealed class TitleChangedEventArgs: EventArgs
    {
        public string ChangedAction { get; set; }

        public IUEDVDTitle TitleObject { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        /// <summary>
        /// Titles is a public field rather than a property and starts as null, so readers must
        /// check for null before using it.
        /// </summary>
        public List<IUEDVDTitle> Titles = null;
    }

    /// <summary>
    /// Invalid Project Exception.
    /// </summary>
    public sealed class UEExceptionOfInvalidProject: Exception
    {
        public UEExceptionOfInvalidProject() { }
    }

    /// <summary>
    /// Titles Reach Limited Exception with max the number supported in one disc.
    /// </summary>
    public sealed class UETitlesReachLimitedException : Exception
    {
        public UETitlesReachLimitedException(string strMessage) : base(strMessage) { }
    }

    public sealed class UEInstallQuickTimePlayerException : Exception
    { 
        public UEInstallQuickTimePlayerException() { }           
    }
}
