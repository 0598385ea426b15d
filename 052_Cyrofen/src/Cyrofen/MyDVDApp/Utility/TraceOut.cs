/*
 * Sends trace messages to a separate viewer window through the Windows WM_COPYDATA message. Each
 * public Error, Critical and Info overload picks a level and passes either a format string with
 * arguments or an exception to one of the two TraceFormat methods. These first look for the viewer
 * window by class name and return at once when there is none, so nothing is formatted in that
 * case. Otherwise they build the text, may append user and machine details, and hand it to
 * TraceSend. TraceSend packs the level, the component name and the text into a fixed-layout
 * UTraceMessage, copies it to unmanaged memory and sends it synchronously. The component name is
 * shared static state: SetComponentName sets it, and when it is empty it is derived once from the
 * stack.
 */
using System;
using System.Runtime.InteropServices;

namespace Cyrofen.MyDVDApp.Utility
{
    public class TraceOut
    {   
        // Internal utility secrets - these may change, but don't need to be visible
        private struct UTraceSecrets
        {
            public const string strTraceWindowClassName = "Sonic Solutions::Trace::1.0";
            public const int lTraceMessageVersion = 0x00010001;
            public const int iSignature = 0x55543130;
            public const int lMessageSignature = 0x08141994;
            /// <summary>
            /// These give the byte widths of the fixed component and message buffers in
            /// UTraceMessage; longer strings are truncated when marshalled.
            /// </summary>
            public const int iSizeTraceComponentName = 0x0040;
            public const int iSizeTraceMessage = 0x0400;
        };

        /// <summary>
        /// This is the Win32 message id for passing a block of data to a window in another process.
        /// </summary>
        private const int  WM_COPYDATA  = 74;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow([MarshalAs(UnmanagedType.LPTStr)]string lpClassName, 
                                                [MarshalAs(UnmanagedType.LPTStr)]string lpWindowName);

        /// <summary>
        /// SendMessage blocks until the viewer has handled the message, which lets TraceSend free
        /// the buffer right after it returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hwnd,
                                              int wMsg,
                                              int wParam,
                                              [In] ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Replaces the name sent with every later message; an empty string makes the next
        /// TraceSend derive it from the stack again.
        /// </summary>
        public static void SetComponentName( string strComponentName )
        {
            m_strComponentName = strComponentName;
        }

        // Messages are trace'd as simple format strings, with no additional information
        // Multiple such variations exist, to enable the user to capture stack trace, user, 
        // and machine info.
        public static void Error( string format, params object[] arg )
        {
            TraceFormat( ETraceLevel.eTraceError, ETraceInfo.eTraceInfoMethodLineFile, format, arg );
        }

        public static void Error( Exception ex )
        {
            TraceFormat( ETraceLevel.eTraceError, ETraceInfo.eTraceInfoMethodLineFile, ex );
        }
        public static void Error( ETraceInfo eLogInfo, string format, params object[] arg )
        {
            TraceFormat( ETraceLevel.eTraceError, eLogInfo, format, arg );
        }

        public static void Error( ETraceInfo eLogInfo, Exception ex )
        {
            TraceFormat( ETraceLevel.eTraceError, eLogInfo, ex );
        }

        public static void Critical( string format, params object[] arg )
        {
            TraceFormat( ETraceLevel.eTraceCritical, ETraceInfo.eTraceInfoMethodLineFile, format, arg );
        }

        public static void Critical( Exception ex )
        {
            TraceFormat( ETraceLevel.eTraceCritical, ETraceInfo.eTraceInfoMethodLineFile, ex );
        }

        public static void Critical( ETraceInfo eLogInfo, string format, params object[] arg )
        {
            TraceFormat( ETraceLevel.eTraceCritical, eLogInfo, format, arg );
        }

        public static void Critical( ETraceInfo eLogInfo, Exception ex )
        {
            TraceFormat( ETraceLevel.eTraceCritical, eLogInfo, ex );
        }

        public static void Info( string format, params object[] arg )
        {
            TraceFormat( ETraceLevel.eTraceSimple, ETraceInfo.eTraceInfoMethodLineFile, format, arg );
        }

        public static void Info( Exception ex )
        {
            TraceFormat( ETraceLevel.eTraceSimple, ETraceInfo.eTraceInfoMethodLineFile, ex );
        }

        public static void Info( ETraceInfo eLogInfo, string format, params object[] arg )
        {
            TraceFormat( ETraceLevel.eTraceSimple, eLogInfo, format, arg );
        }

        public static void Info( ETraceInfo eLogInfo, Exception ex )
        {
            TraceFormat( ETraceLevel.eTraceSimple, eLogInfo, ex );
        }

        private static void TraceFormat(ETraceLevel eLevel, ETraceInfo eInfo, string format, params object[] arg)
        {
            IntPtr hTraceApp = FindTraceApplication();
            if (hTraceApp == IntPtr.Zero)
                return;

            string strMessage = string.Format(format, arg);

            // Both eTraceInfoUseDefault and eTraceInfoMethodLineFile send the bare text, and only
            // other values go through AttachMiscTraceInfo.
            if( eInfo != ETraceInfo.eTraceInfoUseDefault &&
                eInfo != ETraceInfo.eTraceInfoMethodLineFile )
                AttachMiscTraceInfo( ref strMessage, eInfo );
            
			TraceSend(hTraceApp, eLevel, strMessage);
        }

        private static void AttachMiscTraceInfo( ref string strMessage, ETraceInfo eInfo )
        {

            // Each detail goes on its own tab-indented line, user before machine, and only when
            // all bits of its flag are set in eInfo.
            if( ( eInfo & ETraceInfo.eTraceInfoUser ) == ETraceInfo.eTraceInfoUser )
            {
                strMessage = strMessage + string.Format( "\n\t User: {0}", 
                    System.Environment.UserName );
            }

            if( ( eInfo & ETraceInfo.eTraceInfoMachine ) == ETraceInfo.eTraceInfoMachine )
            {
                strMessage = strMessage + string.Format( "\n\t Machine: {0}",
                System.Environment.MachineName );
            }
        }

        private static void AttachStackTraceInfo( ref string strMessage, ETraceInfo eInfo )
        {
            // Handle stack trace items.  Note that we want to access the top
            // of the stack frame with a function which called us.
            System.Diagnostics.StackTrace diagStacktrace = new System.Diagnostics.StackTrace();
            // Frame 0 is this method, so frame 3 lies three calls further up the stack.
            System.Diagnostics.StackFrame diagStackframe = diagStacktrace.GetFrame(3);
            System.Reflection.MethodBase diagFrameMethod = diagStackframe.GetMethod();

            if( ( eInfo & ETraceInfo.eTraceInfoMethod ) == ETraceInfo.eTraceInfoMethod )
            {
                strMessage = strMessage + string.Format( "\n\t  Method: {0}::{1}",
                    diagFrameMethod.ReflectedType.Name, diagFrameMethod.Name );
            }

            if( ( eInfo & ETraceInfo.eTraceInfoFile ) == ETraceInfo.eTraceInfoFile )
            {
                // The file name and line number are available only when the frame has debug
                // symbols; without them these lines are left out.
                if( diagStackframe.GetFileName() != null )
                    strMessage = strMessage + string.Format( "\n\t File: {0}",
                    diagStackframe.GetFileName() );
            }

            if( ( eInfo & ETraceInfo.eTraceInfoLine ) == ETraceInfo.eTraceInfoLine )
            {
                if( diagStackframe.GetFileLineNumber() > 0 )
                    strMessage = strMessage + string.Format( "\n\t Line: {0}",
                        diagStackframe.GetFileLineNumber() );
            }
        }

        private static void TraceFormat( ETraceLevel eLevel, ETraceInfo eInfo, Exception ex )
        {
            IntPtr hTraceApp = FindTraceApplication();
            if( hTraceApp == IntPtr.Zero )
                return;

            // The exception's message, source and stack trace are joined by spaces, and its inner
            // exceptions are not included.
            string strMessage = string.Format("Exception: {0} {1} {2}", 
                ex.Message, ex.Source, ex.StackTrace );

            if( eInfo != ETraceInfo.eTraceInfoUseDefault &&
                eInfo != ETraceInfo.eTraceInfoMethodLineFile )
                AttachMiscTraceInfo( ref strMessage, eInfo );

            TraceSend( hTraceApp, eLevel, strMessage );
        }

        private static string m_strComponentName = "";

        private static void TraceSend( IntPtr hTraceApp, ETraceLevel eLevel, string strMessage )
        {
            // Counting from here, frame 0 is TraceSend, frame 1 is TraceFormat and frame 2 is the
            // public Error, Critical or Info method; its module name is cached so later calls skip
            // the stack walk.
            if( m_strComponentName.Length == 0 )
            {
                System.Diagnostics.StackTrace diagStacktrace = new System.Diagnostics.StackTrace();
                System.Diagnostics.StackFrame diagStackframe = diagStacktrace.GetFrame(2);
                System.Reflection.MethodBase diagFrameMethod = diagStackframe.GetMethod();
                System.Reflection.Module diagModule = diagFrameMethod.Module;
                m_strComponentName = diagModule.Name;
            }

            // Color is always zero with hasColor false.
            UTraceMessage traceMsg = new UTraceMessage( eLevel, 0, false, m_strComponentName,
                                                  strMessage );
            
            COPYDATASTRUCT cds = new COPYDATASTRUCT();
            // The buffer holds the whole marshalled struct, while cbData from GetSize tells the
            // receiver how many bytes of it to read; dwData carries the signature.
            cds.lpData = Marshal.AllocHGlobal( Marshal.SizeOf( traceMsg ) );
            try
            {
                cds.cbData = traceMsg.GetSize();
                cds.dwData = (IntPtr)traceMsg.GetSignature();
                Marshal.StructureToPtr( traceMsg, cds.lpData, true );
                int res = SendMessage( hTraceApp, WM_COPYDATA, 0, ref cds );
            }
            finally
            {
                // The free sits in finally so the unmanaged block is released even if marshalling
                // or sending throws.
                Marshal.FreeHGlobal( cds.lpData );
            }
        }


        /// <summary>
        /// The fields are laid out in declaration order and copied as raw bytes, so reordering or
        /// resizing them changes what the viewer reads.
        /// </summary>
        struct UTraceMessage
        {
            public UTraceMessage( ETraceLevel level, UInt32 color, bool hasColor, 
                   string component, string message )
            {
                // m_iSize counts four 4-byte values, one bool byte, the full component buffer and
                // only the used part of the message buffer plus a terminator, capped at the buffer
                // size. For "abc" that is 16 + 1 + 64 + 4 = 85, and a 2000-character message caps
                // at 16 + 1 + 64 + 1024 = 1105.
                m_iColor = color;
                m_bHasColor = hasColor;
                m_straComponent = component;
                m_straMessage = message;

                // Now set up the sizing
                m_iSize = 4 * sizeof(int) + (1* sizeof(bool)) + UTraceSecrets.iSizeTraceComponentName
                       + Math.Min( message.Length + 1, UTraceSecrets.iSizeTraceMessage );
                m_iSignature = UTraceSecrets.iSignature;
                m_eTraceLevel = (int)level;
            }

            public int GetSize() { return m_iSize; }
            public int GetSignature() { return m_iSignature; }

            private int   m_iSize;        /* size of the complete structure */
            private int   m_iSignature;
            private int   m_eTraceLevel;  /* debug level assigned message */

            private UInt32 m_iColor;      /* color if the text */
            /// <summary>
            /// The bool is marshalled as a single byte, matching the one byte counted for it in
            /// m_iSize.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            private bool   m_bHasColor;   /* color might be default */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 
              UTraceSecrets.iSizeTraceComponentName)] // Interop constant allows marshalling as a string 
            private string  m_straComponent;  /* 64 char max TraceOutModuleName	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 
              UTraceSecrets.iSizeTraceMessage)] // Interop constant allows marshalling as a string 
            private string  m_straMessage;  /* 1024 char max TraceOutMessage */
        };

        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT: a caller-defined value, a byte count and a pointer to
        /// the data.
        /// </summary>
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        // Defines the levels of information that can be traced
        public enum ETraceLevel
        {
            /// <summary>
            /// Levels are sent as ints through m_eTraceLevel, so their numbers form part of the
            /// message layout; no public method here uses eTraceOff.
            /// </summary>
            eTraceOff = 0,
            eTraceError,
            eTraceCritical,
            eTraceSimple,
        };

        protected static IntPtr FindTraceApplication()
        {
            // A null window name matches any title, and IntPtr.Zero comes back when no window of
            // this class exists.
            IntPtr hTraceApp = FindWindow(UTraceSecrets.strTraceWindowClassName, null);
            return hTraceApp;
        }
    }
}
