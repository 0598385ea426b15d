/*
 * Holds the numeric error codes returned by the video and burning core, plus application-defined
 * codes. It maps a code to the user-facing message text. Most messages are looked up by name in
 * the running application's string resources through IApplicationController. Matching uses exact
 * equality, one code after another, and anything unmatched gets the E_UNKNOWN_ERROR resource.
 */
using Cyrofen.MyDVDApp.Interfaces;
using System.Windows;

namespace Cyrofen.MyDVDApp.Models
{
    public class VideoCoreError
    {
        public const uint E_DSBURNER_INVALID_TARGET_DISC = 0xC20100AA;
        public const uint E_RPLS_RECORD_TITLE_FIRST = 0x8004521E;
        public const uint E_DSBURNER_NO_MORE_BURNERS = 0xC20100BB;
        public const uint E_DSBURNER_FATAL_DEVICE_ERROR = 0xC20100BD;
        public const uint E_OUT_OF_MEMORY = 0x8007000E;
        public const uint E_RPLS_FATAL_ERROR_OUT_OF_MEMORY = 0x8004520C;
        public const uint E_BDMV_FORMATTER_PROJECT_BUILD_TO_DEVICE_FAIL = 0xC20100D8;

        //customized error code
        public const uint E_CUSTOMED_ERROR_BASE = 0xee000000;
        /// <summary>
        /// Application codes are offsets from E_CUSTOMED_ERROR_BASE, so E_NEED_ERASE_DSIC is
        /// 0xEE000001 and E_NO_COMPATIBLE_DRIVE is 0xEE000003. A new code should take the next free
        /// offset so that it does not collide with the others.
        /// </summary>
        public const uint E_NEED_ERASE_DSIC = E_CUSTOMED_ERROR_BASE + 1;
        public const uint E_NO_DSIC_IN_DRIVER = E_CUSTOMED_ERROR_BASE + 2;
        public const uint E_NO_COMPATIBLE_DRIVE = E_CUSTOMED_ERROR_BASE + 3;

        /// <summary>
        /// Returns a resource string for each listed code. The exception is
        /// E_RPLS_FATAL_ERROR_OUT_OF_MEMORY, which returns its own name as a literal. Each resource
        /// key is the constant's name, so a new branch needs a matching string resource.
        /// </summary>
        public static string GetErrorDesp(uint errCode)
        {
            // The cast runs on every call, before any comparison, so it throws
            // InvalidCastException if the current application does not implement
            // IApplicationController.
            var app = (IApplicationController)Application.Current;
            if(errCode == E_DSBURNER_INVALID_TARGET_DISC)
            {
                return app.GetStringResource("E_DSBURNER_INVALID_TARGET_DISC");
            }
            else if(errCode == E_RPLS_RECORD_TITLE_FIRST)
            {
                return app.GetStringResource("E_RPLS_RECORD_TITLE_FIRST");
            }
            else if(errCode == E_DSBURNER_NO_MORE_BURNERS)
            {
                return app.GetStringResource("E_DSBURNER_NO_MORE_BURNERS");
            }
            else if(errCode == E_NO_DSIC_IN_DRIVER)
            {
                return app.GetStringResource("E_NO_DSIC_IN_DRIVER");
            }
            else if (errCode == E_OUT_OF_MEMORY)
            {
                return app.GetStringResource("E_OUT_OF_MEMORY");
            }
            else if (errCode == E_RPLS_FATAL_ERROR_OUT_OF_MEMORY)
                return "E_RPLS_FATAL_ERROR_OUT_OF_MEMORY";
            else if (errCode == E_DSBURNER_FATAL_DEVICE_ERROR)
                return app.GetStringResource("E_DSBURNER_FATAL_DEVICE_ERROR");
            else if (errCode == E_BDMV_FORMATTER_PROJECT_BUILD_TO_DEVICE_FAIL)
                return app.GetStringResource("E_BDMV_FORMATTER_PROJECT_BUILD_TO_DEVICE_FAIL");
            else if (errCode == E_NO_COMPATIBLE_DRIVE)
                return app.GetStringResource("E_NO_COMPATIBLE_DRIVE");
            else
                return app.GetStringResource("E_UNKNOWN_ERROR");
        }
    }
}
