// Stand-in for the NReco.VideoInfo library (not served here): reads a video's duration and its
// video stream's size from the JSON that Debian's ffprobe prints.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NReco.VideoInfo
{
    public class FFProbe
    {
        /// <summary>Throws when ffprobe can't be started or can't read the file.</summary>
        public MediaInfo GetMediaInfo(string inputFile)
        {
            // Runs whatever ffprobe the system path finds, with fixed JSON arguments; NReco's
            // FFProbe starts the executable named by its own ToolPath and FFProbeExeName settings.
            var start = new ProcessStartInfo("ffprobe", $"-v error -print_format json -show_format -show_streams \"{inputFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("ffprobe failed: " + error);

                var json = JObject.Parse(output);
                return new MediaInfo
                {
                    Duration = TimeSpan.FromSeconds(double.Parse((string)json["format"]?["duration"] ?? "0", CultureInfo.InvariantCulture)),
                    Streams = (json["streams"] ?? new JArray()).Select(s => new MediaInfo.StreamInfo
                    {
                        CodecType = (string)s["codec_type"],
                        Width = (int?)s["width"] ?? 0,
                        Height = (int?)s["height"] ?? 0
                    }).ToArray()
                };
            }
        }
    }

    public class MediaInfo
    {
        public TimeSpan Duration { get; set; }
        public StreamInfo[] Streams { get; set; }

        public class StreamInfo
        {
            public string CodecType { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}
