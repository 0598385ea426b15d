/*
 * Concrete event-argument and info types for command winding: a progress argument that carries one
 * double, and a name, description and version record that implements IWindInfo.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class CCommandWindingEventArgs : CommandWindingEventArgs
    {
        public override IWindInfo Info
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
    }

    public class CCommandWindingProgressedEventArgs : CommandWindingProgressedEventArgs
    {
        double _progress;
        public override double Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// The progress value is stored as given; no range is enforced here.
        /// </summary>
        public CCommandWindingProgressedEventArgs(double progress)
        {
            _progress = progress;
        }
    }


    /// <summary>
    /// Plain mutable bag: name and description start as empty strings but the constructor
    /// overwrites them with its arguments, which may be null.
    /// </summary>
    internal class CWindInfo : IWindInfo
    {
        string _name = "";
        string _description = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Not set by the constructor, so it reads 0 until assigned.
        /// </summary>
        uint _version;
        public uint Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public CWindInfo(string name, string description)
        {
            _name = name;
            _description = description;
        }
    }
}
