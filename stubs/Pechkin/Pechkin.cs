// Stand-in for Pechkin, the wrapper of wkhtmltopdf's library: the page is turned into a PDF by the
// wkhtmltopdf program (on PATH), from standard input to standard output, with the options that the
// config holds.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Pechkin
{
    public class ObjectConfig
    {
        internal readonly Dictionary<string, string> Options = new Dictionary<string, string>();

        private ObjectConfig set(string key, string option)
        {
            Options[key] = option;
            return this;
        }

        public ObjectConfig SetLoadImages(bool value)
        {
            return set("images", value ? "--images" : "--no-images");
        }

        public ObjectConfig SetZoomFactor(double value)
        {
            return set("zoom", "--zoom " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public ObjectConfig SetPrintBackground(bool value)
        {
            return set("background", value ? "--background" : "--no-background");
        }

        public ObjectConfig SetScreenMediaType(bool value)
        {
            return set("media", value ? "--no-print-media-type" : "--print-media-type");
        }

        public ObjectConfig SetCreateExternalLinks(bool value)
        {
            return set("links", value ? "--enable-external-links" : "--disable-external-links");
        }
    }

    public class GlobalConfig
    {
    }

    public class Converter
    {
        public byte[] Convert(ObjectConfig config, string html)
        {
            ProcessStartInfo start = new ProcessStartInfo("wkhtmltopdf", "-q " + string.Join(" ", config.Options.Values) + " - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = null
            };
            using (Process process = Process.Start(start))
            using (MemoryStream pdf = new MemoryStream())
            {
                var reading = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                byte[] page = Encoding.UTF8.GetBytes(html ?? "");
                process.StandardInput.BaseStream.Write(page, 0, page.Length);
                process.StandardInput.Close();
                reading.Wait();
                process.WaitForExit();
                return pdf.ToArray();
            }
        }
    }

    public static class Factory
    {
        /// <summary>
        /// The config is ignored: GlobalConfig here is empty, while Pechkin's carries document-wide
        /// options such as paper size.
        /// </summary>
        public static Converter Create(GlobalConfig config)
        {
            return new Converter();
        }
    }
}
