namespace DeviceCMD.common
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers in a text file, keeping every
    /// other line of it as it is.
    /// </summary>
    public class IniHelper
    {
        private readonly string path;

        public IniHelper(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The value of key in section, or "" where either is missing.
        /// </summary>
        public string ReadValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key, out _);
            if (index < 0)
            {
                return "";
            }
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets key in section, adding the key, the section or the file where it is missing.
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int end;
            int index = FindKey(lines, section, key, out end);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else if (end < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        /// <summary>
        /// The index of key's line in section, or -1. end is the index after the section's last
        /// non-blank line, or -1 where there is no such section.
        /// </summary>
        private int FindKey(List<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    if (inSection)
                    {
                        return -1;
                    }
                    inSection = line == "[" + section + "]";
                }
                else if (inSection && line.Contains('=') && line.Substring(0, line.IndexOf('=')).Trim() == key)
                {
                    return i;
                }
                if (inSection && line != "")
                {
                    end = i + 1;
                }
            }
            return -1;
        }
    }
}
