// Stand-in for FFmpeg (FFmpeg\ffmpeg.exe beside the program), which UCUploadVideo and AddTeachCaseWindow run to convert
// an uploaded video and to take its thumbnail; not served here: a plain stand-in (renderer) that decodes nothing.
// "-i <input> ... <output>" copies the input file to the output file; with "-f image2 -vframes 1" (the thumbnail) it
// writes a blank placeholder JPEG (the callers name it .jpg) to the output file instead.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace FFmpeg
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string input = args[Array.IndexOf(args, "-i") + 1], output = args[args.Length - 1];
            if (args.Contains("image2") && args.Contains("-vframes"))
            {
                using (var image = new Bitmap(320, 240))
                {
                    using (var graphics = Graphics.FromImage(image))
                    {
                        graphics.Clear(Color.White);
                    }
                    image.Save(output, ImageFormat.Jpeg);
                }
            }
            else
            {
                File.Copy(input, output, true);
            }
        }
    }
}
