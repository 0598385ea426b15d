/*
 * Turns one text command into a reply string. Text starting with "<Req" goes to the XML parser.
 * Every other command is matched by prefix (SetServer, SetTrace) or by exact text (GetServer,
 * Ping, Exit). Anything unmatched gets "Invalid Command".
 */
using System;
using System.Diagnostics;

namespace Braveren.CloudManager
{
	class CommandHandler
	{
		private static string RespOK = "OK";
        private static string RespError = "Error";

		public static string ProcessCommand( string cmd )
		{
            // This check comes first, so XML requests never reach the plain-text commands below.
            if (cmd.StartsWith("<Req"))
            {
                return ULXMLParser.ProcessXmlCommand(cmd);
            }

            if (cmd.StartsWith("SetServer"))
            {
                int i;
                uint number;

                // With no space, IndexOf gives -1 and Substring(0) is the whole command. Parsing
                // that fails, so the reply is Error.
                i = cmd.IndexOf(" ");
                number = 0;

                if (UInt32.TryParse(cmd.Substring(i + 1), out number))
                {
                    // For example, "SetServer 3" parses to 3 and selects server 3, while
                    // "SetServer 12" returns Error.
                    if (number <= 9)
                    {
                        ULWebServiceClient.ConnectionServer = (ULWebServiceClient.WSServer)number;
                        Trace.WriteLine(String.Format("Set server: {0}", ULWebServiceClient.ConnectionServer.ToString()));
                        return RespOK;
                    }
                }
                return RespError;
            }

            if (cmd == "GetServer")
            {
                return ((uint)ULWebServiceClient.ConnectionServer).ToString();
            }

            if (cmd.StartsWith("SetTrace"))
            {
                int i;
                uint number;

                i = cmd.IndexOf(" ");
                number = 0;

                if (UInt32.TryParse(cmd.Substring(i + 1), out number))
                {
                    // The number is cast straight to TraceLevel, so "SetTrace 4" sets Verbose.
                    CloudManagerProgram.TraceLevel.Level = (TraceLevel)number;
                    Trace.WriteLine(String.Format("Set trace level: {0}", CloudManagerProgram.TraceLevel.Level.ToString()));
                    return RespOK;
                }
                return RespError;
            }

            if (cmd == "Ping")
            {
                return RespOK;
            }

            if (cmd == "Exit")
            {
                // StartShutdown only starts a thread that waits two seconds before stopping. This
                // lets "Exiting" be returned and sent first.
                CloudManagerProgram.StartShutdown();
                return "Exiting";
            }

            return "Invalid Command";
		}
	}
}
