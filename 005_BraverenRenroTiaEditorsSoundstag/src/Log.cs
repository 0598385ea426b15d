/*
 * Sends soundstage editor trace messages to the shared DebugLog under one fixed user id, each
 * ending in a newline. The format and exception overloads both end in the plain string overload,
 * and exceptions are written as text with their inner exceptions.
 */
using System;
using System.Text;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    internal class Log
    {
        private const uint SoundstageUiUser = 0x00000356u; // 950

        public static void Trace(bool debugFail, string message)
        {
            DebugLog.Trace(SoundstageUiUser, 0, message + Environment.NewLine);
        }

        public static void Trace(bool debugFail, string message, params object[] parameters)
        {
            // string.Format throws a FormatException when the message's placeholders don't match
            // the parameters.
            Trace(debugFail, string.Format(message, parameters));
        }

        public static void Trace(bool debugFail, Exception exception)
        {
            string message = GetExceptionMessage(exception);
            Trace(debugFail, message);
        }

        private static string GetExceptionMessage(Exception exception)
        {
            StringBuilder builder = new StringBuilder();
            GetExceptionMessageCore(exception, builder, 0);
            return builder.ToString();
        }

        /// <summary>
        /// nestedLevel is the number of tabs before each line. For example, an exception wrapping
        /// one inner exception prints its own lines with no tab, then "INNER EXCEPTION:" and the
        /// inner exception's lines with one tab each.
        /// </summary>
        private static void GetExceptionMessageCore(Exception exception, StringBuilder builder, int nestedLevel)
        {
            builder.AppendLine(new String('\t', nestedLevel) + exception.GetType().FullName);
            builder.AppendLine(new String('\t', nestedLevel) + exception.Message);
            builder.AppendLine(new String('\t', nestedLevel) + exception.StackTrace);

            if (exception.InnerException != null)
            {
                builder.AppendLine(new String('\t', nestedLevel + 1) + "INNER EXCEPTION:");
                GetExceptionMessageCore(exception.InnerException, builder, nestedLevel + 1);
            }
        }
    }
}
