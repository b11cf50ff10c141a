/*
 * Formats byte counts for display and estimates audio length from a file's bytes. WAV length comes
 * from the header's byte rate; MP3 length comes from a Xing/Info frame count or, failing that,
 * from the first frame's bitrate.
 */
using System;
using System.IO;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 文件帮助类
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 格式化文件大小，如 512B、1.5KB、2.25MB
        /// </summary>
        public static string GetFileSize(long size)
        {
            // Each unit is rounded to two decimals and printed without trailing zeros: 1536 gives
            // 1.5KB, and 2,359,296 gives 2.25MB.
            if (size < 1024) return size + "B";
            if (size < 1024 * 1024) return Math.Round(size / 1024.0, 2) + "KB";
            if (size < 1024L * 1024 * 1024) return Math.Round(size / 1024.0 / 1024, 2) + "MB";
            return Math.Round(size / 1024.0 / 1024 / 1024, 2) + "GB";
        }

        #region 音乐时长
        private static readonly int[] Mpeg1Layer3Bitrates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        private static readonly int[] Mpeg2Layer3Bitrates = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        private static readonly int[] Mpeg1SampleRates = { 44100, 48000, 32000 };

        /// <summary>
        /// 获取音乐时长（mp3、wav），格式 分:秒 如 03:25，无法读取时返回 "0"
        /// </summary>
        public static string GetMusicDuration(string fileName)
        {
            try
            {
                byte[] data = File.ReadAllBytes(fileName);
                double seconds = 0;
                // Assumes a 44-byte header. 1,764,044 bytes at 176,400 bytes per second give 10
                // seconds, shown as 00:10.
                if (data.Length > 44 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
                {
                    //WAV：每秒字节数在第28字节
                    seconds = (data.Length - 44) / (double)BitConverter.ToInt32(data, 28);
                }
                else
                {
                    seconds = GetMp3Seconds(data);
                }
                if (seconds <= 0) return "0";
                int total = (int)Math.Round(seconds);
                // Minutes are not wrapped into hours: 3725 seconds give 62:05.
                return string.Format("{0:00}:{1:00}", total / 60, total % 60);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return "0";
            }
        }

        private static double GetMp3Seconds(byte[] data)
        {
            int pos = 0;
            //跳过ID3v2标签
            if (data.Length > 10 && Encoding.ASCII.GetString(data, 0, 3) == "ID3")
            {
                // The ID3v2 size is stored in four 7-bit bytes after a 10-byte header. Size bytes
                // 0, 0, 2, 1 give 257, so scanning starts at 267.
                pos = 10 + ((data[6] & 0x7F) << 21 | (data[7] & 0x7F) << 14 | (data[8] & 0x7F) << 7 | (data[9] & 0x7F));
            }
            //查找第一帧（MPEG Layer III）
            for (; pos + 4 < data.Length; pos++)
            {
                if (data[pos] != 0xFF || (data[pos + 1] & 0xE6) != 0xE2) continue;
                int version = (data[pos + 1] >> 3) & 3; //3:MPEG1 2:MPEG2 0:MPEG2.5
                int bitrateIndex = data[pos + 2] >> 4;
                int rateIndex = (data[pos + 2] >> 2) & 3;
                // A candidate is skipped when it has the reserved version, bitrate index 0 (which
                // would divide by zero below), bitrate index 15 or sample-rate index 3 (either
                // would index past its table).
                if (version == 1 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3) continue;
                // MPEG2 halves and MPEG2.5 quarters the base rate, so rate index 0 gives 44100,
                // 22050 or 11025.
                int sampleRate = Mpeg1SampleRates[rateIndex] / (version == 3 ? 1 : version == 2 ? 2 : 4);
                int samplesPerFrame = version == 3 ? 1152 : 576;
                //VBR文件的 Xing/Info 头记录了总帧数
                int end = Math.Min(pos + 64, data.Length - 12);
                for (int i = pos + 4; i < end; i++)
                {
                    string tag = Encoding.ASCII.GetString(data, i, 4);
                    if ((tag == "Xing" || tag == "Info") && (data[i + 7] & 1) == 1)
                    {
                        int frames = data[i + 8] << 24 | data[i + 9] << 16 | data[i + 10] << 8 | data[i + 11];
                        // 10,000 frames of 1152 samples at 44100 Hz give about 261 seconds, shown
                        // as 04:21.
                        return frames * (double)samplesPerFrame / sampleRate;
                    }
                }
                int bitrate = (version == 3 ? Mpeg1Layer3Bitrates : Mpeg2Layer3Bitrates)[bitrateIndex] * 1000;
                // Constant-bitrate estimate over everything from the first frame onward. MPEG1
                // bitrate index 9 gives 128000, and 4,000,000 bytes then give 250 seconds.
                return (data.Length - pos) * 8.0 / bitrate;
            }
            return 0;
        }
        #endregion
    }
}
