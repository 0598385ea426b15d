/*
 * Represents one slot of the movie grid: an empty slot shows a placeholder image, and assigning a
 * title fills in its ID, label and thumbnail. NotUsed drives the placeholder's opacity, and Reset
 * returns the slot to its empty state without replacing the object.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using System.Windows.Shell;
using Cyrofen.MyDVDApp.Models.DVDProject;
using System.Drawing.Imaging;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class MovieContainerViewModel : ViewModelBase
    {
        private bool _NotUsed = true;
        private ImageSource _MovieThumbnail;
        private double _MovieThumbOpacity = 1;
        private double _PlaceHolderOpacity;
        private string _TitleDisplayName;

        public MovieContainerViewModel(IApplicationController appController)
            : base(appController)
        {
            _PlaceHolderOpacity = 1;
        }

        /// <summary>
        /// Write-only. A title copies its ID and Label and loads a thumbnail from its Source path.
        /// Null keeps the old ID and name but clears the thumbnail, so the placeholder comes back.
        /// </summary>
        public IUEDVDTitle TitleObject
        {
            set
            {
                if (value != null)
                {
                    TitleID = value.ID;
                    TitleDisplayName = value.Label;
                }

                MovieThumbnail = value != null ? DVDProjectManager.Inst.GetImageSourceByPath(value.Source) : null;

            }
        }

        public ImageSource MovieThumbnail
        {
            get
            {
                // With no thumbnail, each read builds a new placeholder bitmap from the assembly
                // resource.
                if (_MovieThumbnail == null)
                    return new BitmapImage(new Uri("/MyDVDApp;Component/Assets/ThemePlaceHolder.png", UriKind.Relative));
                return _MovieThumbnail;
            }
            set
            {
                _MovieThumbnail = value;
                OnPropertyChanged("MovieThumbnail");
            }
        }

        public bool NotUsed
        {
            get
            {
                return _NotUsed;
            }
            set
            {
                _NotUsed = value;
                OnPropertyChanged("NotUsed");
                // Unused slots show the placeholder fully (1) and used ones hide it (0).
                PlaceHolderOpacity = value ? 1 : 0;
            }
        }

        public double PlaceHolderOpacity
        {
            get
            {
                return _PlaceHolderOpacity;
            }
            set
            {
                _PlaceHolderOpacity = value;
                OnPropertyChanged("PlaceHolderOpacity");
            }
        }

        public double MovieThumbOpacity
        {
            get
            {
                return _MovieThumbOpacity;
            }
            set
            {
                _MovieThumbOpacity = value;
                OnPropertyChanged("MovieThumbOpacity");
            }
        }
        public int TitleID { get; set; }
        public string TitleDisplayName
        {
            get
            {
                return _TitleDisplayName;
            }
            set
            {
                SetProperty(ref _TitleDisplayName, value);
            }
        }

        /// <summary>
        /// Clears the fields in place, so views already bound to this object update instead of
        /// losing it.
        /// </summary>
        public void Reset()
        {
            TitleDisplayName = string.Empty;
            TitleID = 0;
            NotUsed = true;
            MovieThumbnail = null;

        }
    }
}
