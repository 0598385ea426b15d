/*
 * Wraps a project title object in the application's IUEDVDTitle interface by copying its source,
 * label and ID once, at construction. Two titles are treated as the same title when their IDs
 * match.
 */
using System;
using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.Interfaces;

using DSProjectData;

namespace Cyrofen.MyDVDApp.Models
{
    sealed class UEDVDTitle : IUEDVDTitle
    {
        /// <summary>
        /// The argument must implement IDSTitle; otherwise the as-cast yields null and reading
        /// Source throws NullReferenceException.
        /// </summary>
        public UEDVDTitle(object dsTitle)
        {
            var title = dsTitle as IDSTitle;
            Source = title.Source;
            Label = title.Label;
            ID = title.ID;
        }

        public string Source
        {
            get;
            set;
        }

        public string Label  
        {  
            get;
            private set;
        }

        public int ID 
        {  
            get;
            private set;
        }

        public object GetProjectData()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Compares only the ID, so titles with different labels or sources still match if their
        /// IDs are equal; a null argument gives false.
        /// </summary>
        public bool IsSameUEDVDTitle(IUEDVDTitle title)
        {
            Boolean result = false;
            if (title != null)
            {
                result = title.ID == ID;
            }

            return result;
        }
    }
}
