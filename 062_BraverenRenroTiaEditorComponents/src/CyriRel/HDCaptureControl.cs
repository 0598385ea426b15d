using System.Runtime.InteropServices.ComTypes;
using Braveren.RenroTia.EditorComponents.Import;

namespace CyriRel
{    
    /// <summary>
    /// The numeric values are passed to native capture code, so they must match the values listed
    /// beside each member.
    /// </summary>
    public enum AudioCodingMode
    { 
        Mono = 0,		                //ACM_Mono
        Stereo = 1,		                //ACM_Stereo
        DualChannel = 2,		        //ACM_DualChannel
        JointStereo = 3		            //ACM_JointStereo
    };

    public enum AudioEncodingFormat
    { 
        PCM = 0,                        //AEF_PCM
        LPCM = 1,			            //AEF_LPCM
        MP1 = 2,			            //AEF_MP1
        MP2 = 3,			            //AEF_MP2
        MP3 = 4,			            //AEF_MP3
        AC3 = 5,			            //AEF_AC3
        WMA = 6,			            //AEF_WMA
        MP4 = 7,			            //AEF_MP4
        AMR = 8,			            //AEF_AMR
        Real = 9			            //AEF_Real
    };

    /// <summary>
    /// These values are not in a continuous range, and they are not sorted by value; Stop lies
    /// between Play and Pause.
    /// </summary>
    public enum DeviceMode
    { 
        Play = 4296,			        //CDM_Play
        Pause = 4298,			        //CDM_Pause
        Stop = 4297,			        //CDM_Stop
        FastForward = 4300,			    //CDM_FastForward
        FastRewind = 4301,			    //CDM_FastRewind
        StepForward = 4304,			    //CDM_StepForward
        /// <summary>
        /// StepBack is 4905, far above StepForward, so these must not be treated as a range.
        /// </summary>
        StepBack = 4905,			    //CDM_StepBack
        PlayFastestFwd = 5029,			//CDM_PlayFastestFwd
        PlaySlowestFwd = 5030,			//CDM_PlaySlowestFwd
        PlayFastestRew = 5031,			//CDM_PlayFastestRew
        PlaySlowestRew = 5032			//CDM_PlaySlowestRew
    };

    public enum FormatConstraint
    { 
        None = 0,			//FC_None
	    VCD = 1,		    //FC_VCD
	    SVCD = 2,		    //FC_SVCD
	    DVD = 3,		    //FC_DVD
	    HandHeld = 4,		//FC_HandHeld
	    Portable = 5,		//FC_Portable
	    HomeTheater = 6,	//FC_HomeTheater
	    DIVXHD = 7		    //FC_DIVXHD
    };

    public enum FrameFormat
    { 
        Interlaced = 0,			    //FF_Interlaced
	    Progressive = 1,		    //FF_Progressive
	    TopFieldFirst = 2,		    //FF_TopFieldFirst
	    BottomFieldFirst = 3		//FF_BottomFieldFirst
    };

    /// <summary>
    /// The names are rates in frames per second, and the values are indexes; each comment gives the
    /// exact ratio, for example 30000/1001 for x29_97.
    /// </summary>
    public enum Framerate
    { 
        x23_97 = 0,			//FR_24000x1001,
	    x24 = 1,		    //FR_24000x1000,
	    x25 = 2,		    //FR_25000x1000,
	    x29_97 = 3,		    //FR_30000x1001,
	    x30 = 4,		    //FR_30000x1000,
	    x50 = 5,		    //FR_50000x1000,
	    x59_94 = 6,		    //FR_60000x1001,
	    x60 = 7		        //FR_60000x1000
    };

    public enum MenuStructure
    { 
        None = 0,			//MS_None
	    DVD = 1,		    //MS_DVD
	    SVCD = 2,		    //MS_SVCD
	    VCD = 3,		    //MS_VCD
	    DIVXMEDIA = 4,		//MS_DIVXMEDIA
    };

    /// <summary>
    /// Values are native mux indexes, so members must not be reordered or renumbered.
    /// </summary>
    public enum MuxFormat
    { 
        Avi = 0,		    //MF_Avi
	    Mpeg1SS = 1,		//MF_Mpeg1SS
	    Mpeg2PS = 2,		//MF_Mpeg2PS
	    Mpeg2TS = 3,		//MF_Mpeg2TS
	    MpegES = 4,		    //MF_MpegES
	    Asf = 5,		    //MF_Asf
	    Rm = 6,		        //MF_Rm
	    Mpeg4 = 7,		    //MF_Mpeg4
	    QuickTime = 8	    //MF_QuickTime
    };

    public enum ProfileClass
    { 
        AVI = 0,			//PC_AVI	
	    MPEG = 1,			//PC_MPEG
	    HDV = 2,			//PC_HDV
	    MPEG4 = 3,			//PC_MPEG4
	    DIVX = 4,			//PC_DIVX
	    ASF = 5,			//PC_ASF
	    Proxy = 6			//PC_Proxy	
    };

    public enum RateControlMode
    { 
        CBR = 0,			//RCM_CBR
	    VBR = 1			    //RCM_VBR
    };

    /// <summary>
    /// Values are native encoder indexes, so members must not be reordered, and new ones go at the
    /// end with the native code's number.
    /// </summary>
    public enum VideoEncodingFormat
    {
        YUV = 0,			//VEF_YUV
	    DV = 1,			    //VEF_DV
	    MJPEG = 2,			//VEF_MJPEG
	    MPEG1 = 3,			//VEF_MPEG1
	    MPEG2 = 4,			//VEF_MPEG2
	    MPEG4 = 5,			//VEF_MPEG4
	    WMV = 6,			//VEF_WMV
	    RM = 7,			    //VEF_RM
	    PIM1 = 8,			//VEF_PIM1
	    DCMJPEG = 9,		//VEF_DCMJPEG
	    XL = 10,			//VEF_XL
	    INDEO = 11,			//VEF_INDEO
	    H263 = 12,			//VEF_H263
	    DIVX = 13,			//VEF_DIVX
	    H264 = 14			//VEF_H264
    };
}
