// Stand-in for the cloud library's connector: starts the cloud manager program and sends it the requests of its pipe ("GardaToPipe": a little-endian length, then UTF-16 text, one request a connection).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Braveren.ULServices;

namespace UnifiedLibrary
{
    internal class CloudConnector : NativeObject
    {
        internal const string PipeName = "GardaToPipe";
        internal const string CloudManagerExe = "CloudManager.exe";

        private static CloudConnector _instance;

        private BraverenWebServiceServer _server = BraverenWebServiceServer.Production;

        internal int AppId;
        internal bool CloudManagerActive;
        internal readonly JobQueue Queue;

        private CloudConnector()
        {
            Queue = new JobQueue(this);
        }

        internal static CloudConnector Instance
        {
            get
            {
                lock (typeof(CloudConnector))
                {
                    if (_instance == null)
                    {
                        _instance = new CloudConnector();
                    }
                    return _instance;
                }
            }
        }

        internal static void Shutdown()
        {
            lock (typeof(CloudConnector))
            {
                _instance = null;
            }
        }

        /// <summary>
        /// The server is handed on to a running cloud manager at once, else when it starts.
        /// </summary>
        internal BraverenWebServiceServer ConnectionServer
        {
            get { return _server; }
            set
            {
                _server = value;
                if (CloudManagerActive)
                {
                    Send("SetServer " + ((uint)value).ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        internal string AppVersion
        {
            get
            {
                Assembly app = Assembly.GetEntryAssembly();
                return (app != null) ? app.GetName().Version.ToString() : string.Empty;
            }
        }

        internal string Culture
        {
            get { return CultureInfo.CurrentUICulture.Name; }
        }

        internal bool InternetOnline
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// Starts the cloud manager from the program's folder unless it already answers, and
        /// gives it the chosen server.
        /// </summary>
        internal bool InitCloudManager()
        {
            if (Send("Ping") != "OK")
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CloudManagerExe);
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(exe);
                    startInfo.UseShellExecute = false;
                    startInfo.CreateNoWindow = true;
                    Process.Start(startInfo);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Cannot start the cloud manager: " + ex.Message);
                    return CloudManagerActive = false;
                }
                DateTime giveUp = DateTime.Now.AddSeconds(10);
                while (Send("Ping") != "OK" && DateTime.Now < giveUp)
                {
                    Thread.Sleep(200);
                }
            }
            CloudManagerActive = Send("SetServer " + ((uint)_server).ToString(CultureInfo.InvariantCulture)) == "OK";
            return CloudManagerActive;
        }

        internal void ReleaseCloudManager()
        {
            if (CloudManagerActive)
            {
                Send("Exit");
            }
            CloudManagerActive = false;
        }

        /// <summary>
        /// Sends an XML request; the answer's root, or null when there is none or it is an error.
        /// </summary>
        internal XElement SendRequest(XElement request)
        {
            string answer = Send(request.ToString(SaveOptions.DisableFormatting));
            try
            {
                XElement response = XElement.Parse(answer);
                if (response.Element("Error") != null)
                {
                    Trace.WriteLine("Cloud manager error: " + answer);
                    return null;
                }
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// One request over the pipe; an empty answer when the cloud manager does not answer.
        /// </summary>
        internal string Send(string command)
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
                {
                    pipe.Connect(1000);
                    byte[] data = Encoding.Unicode.GetBytes(command);
                    pipe.Write(BitConverter.GetBytes(data.Length), 0, 4);
                    pipe.Write(data, 0, data.Length);
                    pipe.Flush();
                    byte[] length = Read(pipe, 4);
                    byte[] answer = (length != null) ? Read(pipe, BitConverter.ToInt32(length, 0)) : null;
                    return (answer != null) ? Encoding.Unicode.GetString(answer) : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[Math.Max(count, 0)];
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                {
                    return null;
                }
            }
            return buffer;
        }
    }
}
