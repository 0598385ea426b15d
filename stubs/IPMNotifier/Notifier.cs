// Stand-in for the in-product notifier program that the trial notification starts from the
// program's IPM folder: it shows nothing. It writes the command line it was started with to
// standard output and to IPMNotifier.log in the temp folder, and ends.
using System;
using System.IO;

namespace IPMNotifier
{
    public class Notifier
    {
        public static void Main(string[] args)
        {
            string commandLine = Environment.CommandLine;
            Console.WriteLine(commandLine);
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "IPMNotifier.log"), commandLine + Environment.NewLine);
        }
    }
}
