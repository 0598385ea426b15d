/*
 * Declares the project kinds and menu aspect ratios for projects, and the contract a disc title
 * exposes: its source, label, ID and the program chain data object behind it.
 */
using Cyrofen.MyDVDApp.Interfaces;
using DSBurner;
using DSProjectData;
using DSProjectUtilitiesCOMLib;
using Microsoft.WindowsAPICodePack.Shell;
using MyDVDProjectDataMgr;

namespace Cyrofen.MyDVDApp.Models.DVDProject
{
    public enum MyDVDProjectType
    {
        DVDProject,
        AVCHDProject,
        BlurayProject,
        UltraHDBlurayProject
    }

    public enum MyDVDAspectRatio
    {
        /// <summary>
        /// aspectratio_none is zero, so an unset value reads as no aspect ratio.
        /// </summary>
        aspectratio_none = 0,
        aspectratio_4x3  = 1, 
        aspectratio_16x9 = 2, 
    }
}

namespace Cyrofen.MyDVDApp.Models
{
    public interface IUEDVDTitle
    {
        string Source { get; set; }

        string Label { get; }

        int ID { get; }

        //get this title's programchain data object
        object GetProjectData();
        bool IsSameUEDVDTitle(IUEDVDTitle title);
    }
}
