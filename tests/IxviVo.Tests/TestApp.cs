using IxviVo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxviVo.Tests
{
    /// <summary>
    /// Runs the program's classes from the build output, as Program does from its own folder, on
    /// settings of the test's own and the API stand-in.
    /// </summary>
    internal static class TestApp
    {
        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixvivo-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
        }

        /// <summary>
        /// The shipped settings with the folders under <paramref name="folder"/>, the stand-in's
        /// address and no sound, read by SetupService as Program reads them.
        /// </summary>
        public static bool Configure(string folder, params string[] keyValues)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var values = new Dictionary<string, string>
            {
                ["VIDEO_FOLDER"] = Path.Combine(folder, "Relatorios", "Videos"),
                ["REPORT_FOLDER"] = Path.Combine(folder, "Relatorios"),
                ["LOG_FOLDER"] = Path.Combine(folder, "Relatorios", "Logs"),
                ["SOUND_ENABLE"] = "false",
                ["API_URL"] = Api.Url
            };
            for (int i = 0; i < keyValues.Length; i += 2)
                values[keyValues[i]] = keyValues[i + 1];

            var settings = XDocument.Load("IxviVo.exe.config");
            foreach (var add in settings.Descendants("add").Where(a => values.ContainsKey((string)a.Attribute("key"))))
                add.SetAttributeValue("value", values[(string)add.Attribute("key")]);
            var path = Path.Combine(folder, "settings.config");
            settings.Save(path);

            Program.SetupService.XmlFileName = path;
            return Program.SetupService.ReadXMLConfig(false);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(200);
            Assert.True(condition(), "timed out");
        }

        public static void Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>A two-second video from ffmpeg's test source.</summary>
        public static void MakeVideo(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Run("ffmpeg", $"-loglevel error -y -f lavfi -i testsrc=size=320x240:rate=10 -t 2 -pix_fmt yuv420p \"{path}\"");
        }

        /// <summary>
        /// A camera's files, named as cameras name them: one video and, when given, a log.
        /// </summary>
        public static string MakeCamera(string team, string plate, params string[] logLines)
        {
            var folder = NewFolder();
            MakeVideo(Path.Combine(folder, "DCIM", $"{team}_20261201_{plate}.mp4"));
            if (logLines.Length > 0)
                File.WriteAllLines(Path.Combine(folder, $"{team}_{plate}.log"), logLines);
            return folder;
        }

        /// <summary>Makes the folder appear as a drive, as a docked camera does.</summary>
        public static string Mount(string folder)
        {
            var mountPoint = Directory.CreateDirectory("/media/ixvivo-" + Path.GetFileName(folder)).FullName;
            Run("mount", $"--bind \"{folder}\" \"{mountPoint}\"");
            return mountPoint;
        }

        public static void Unmount(string mountPoint)
        {
            Run("umount", $"\"{mountPoint}\"");
        }
    }

    /// <summary>
    /// The API stand-in from stubs/api, on a free loopback port for the whole run, with a firmware.
    /// </summary>
    internal static class Api
    {
        public static readonly string Url;
        public static readonly string FirmwareFile;
        private static readonly List<string> output = new List<string>();

        static Api()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "api", "server.py")))
                root = root.Parent;
            FirmwareFile = Path.Combine(TestApp.NewFolder(), "camera_fw_v3.bin");
            File.WriteAllText(FirmwareFile, "firmware v3");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var server = Process.Start(new ProcessStartInfo("python3",
                $"\"{Path.Combine(root.FullName, "stubs", "api", "server.py")}\" {port} \"{Path.GetDirectoryName(FirmwareFile)}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            server.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); };
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
            Url = $"http://127.0.0.1:{port}/api/";
            TestApp.WaitFor(() =>
            {
                try { new TcpClient("127.0.0.1", port).Close(); return true; }
                catch (SocketException) { return false; }
            }, 10);
        }

        /// <summary>The lines the stand-in printed, one a request.</summary>
        public static List<string> Output
        {
            get { lock (output) return output.Where(l => l != null).ToList(); }
        }
    }
}
