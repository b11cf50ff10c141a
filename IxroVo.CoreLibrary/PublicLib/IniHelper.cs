/*
 * Reads and writes INI files in managed code, without caching. Each public call loads the whole
 * file as UTF-8 lines, finds the section and then the key, edits the line list and rewrites the
 * whole file. No state is kept besides the path, so every call sees the file's current contents.
 * Sections and keys are matched case-insensitively and by first match. A key is searched only
 * between its section header and the next header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// INI配置文件读写（托管实现，节名与键名不区分大小写）
    /// </summary>
    public class IniHelper
    {
        private readonly string filePath;

        public IniHelper(string iniFilePath)
        {
            filePath = iniFilePath;
        }

        /// <summary>
        /// 读取字符串，节或键不存在时返回默认值
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            if (index < 0)
            {
                return defaultValue;
            }
            // The value is everything after the first '=', trimmed, so the line "a = b=c" yields
            // "b=c".
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 写入字符串，节或键不存在时新建
        /// </summary>
        public void WriteString(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            // The value is written as given; leading or trailing spaces survive until ReadString
            // trims them.
            string line = key + "=" + value;
            int index = FindKey(lines, section, key);
            if (index >= 0)
            {
                lines[index] = line;
            }
            else
            {
                int sectionIndex = FindSection(lines, section);
                if (sectionIndex < 0)
                {
                    // A missing section is appended at the end of the file, followed by the key.
                    lines.Add("[" + section + "]");
                    lines.Add(line);
                }
                else
                {
                    //插到本节最后一个非空行之后
                    int end = sectionIndex + 1;
                    while (end < lines.Count && !IsSection(lines[end])) end++;
                    while (end > sectionIndex + 1 && lines[end - 1].Trim().Length == 0) end--;
                    // end first walks to the next header or the end of the file, then backs over
                    // trailing blank lines. Example: header at 0, then "a=1", "", "[b]": end
                    // reaches 3, backs to 2, and the key is inserted before the blank line.
                    lines.Insert(end, line);
                }
            }
            Save(lines);
        }

        /// <summary>
        /// 删除键
        /// </summary>
        public void DeleteKey(string section, string key)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            if (index >= 0)
            {
                // Only the first matching key is removed. Later duplicates in the same section
                // stay and become visible to ReadString.
                lines.RemoveAt(index);
                Save(lines);
            }
        }

        private List<string> ReadLines()
        {
            // A missing file reads as empty, so ReadString returns the default and WriteString
            // creates the file.
            return File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath, Encoding.UTF8)) : new List<string>();
        }

        private void Save(List<string> lines)
        {
            // Creates the containing folder first, so writing to a path whose folder does not
            // exist yet succeeds.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllLines(filePath, lines, Encoding.UTF8);
        }

        private static bool IsSection(string line)
        {
            string t = line.Trim();
            // A header is any trimmed line that starts with '[' and ends with ']'.
            return t.StartsWith("[") && t.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                // Trim('[', ']') strips the brackets and the inner Trim strips spaces, so "[ Main
                // ]" matches "main".
                if (IsSection(lines[i]) && string.Equals(lines[i].Trim().Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            int sectionIndex = FindSection(lines, section);
            if (sectionIndex < 0)
            {
                return -1;
            }
            for (int i = sectionIndex + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                int eq = lines[i].IndexOf('=');
                // eq > 0 skips lines with no '=' or with '=' first, so such lines never count as
                // keys.
                if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
