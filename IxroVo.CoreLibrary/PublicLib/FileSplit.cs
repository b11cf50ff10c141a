/*
 * Reads a file in fixed-size pieces by byte offset. The size is measured once in the constructor,
 * and each read reopens the file with ReadWrite sharing so another process may still hold it open.
 */
using System;
using System.IO;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 文件分段读取（分片上传用）
    /// </summary>
    public class FileSplit
    {
        private readonly string filePath;

        public FileSplit(string filePath)
        {
            this.filePath = filePath;
            FileSize = new FileInfo(filePath).Length;
        }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public long FileSize { get; private set; }

        /// <summary>
        /// 每段大小（字节）
        /// </summary>
        public int PieceSize
        {
            get { return 102400; }
        }

        /// <summary>
        /// 读取从 offset 开始的一段，最后一段可能不足 PieceSize
        /// </summary>
        public byte[] GetPieceByOffset(int offset)
        {
            // A 250,000-byte file gives pieces at offsets 0, 102400 and 204800, and the last one
            // is 45,600 bytes long. An offset at or past the end gives an empty array.
            int length = (int)Math.Max(0, Math.Min(PieceSize, FileSize - offset));
            byte[] buffer = new byte[length];
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                int read = 0;
                // Read may return fewer bytes than asked, hence the loop. If the file has shrunk,
                // the rest of the buffer stays zero.
                while (read < length)
                {
                    int n = fs.Read(buffer, read, length - read);
                    if (n <= 0) break;
                    read += n;
                }
            }
            return buffer;
        }
    }
}
