using System.Collections.Generic;
using System.IO;

namespace Welbetia
{
    /// <summary>
    /// A key=value text file (one pair a line; blank lines and lines starting with '#' or '!' are
    /// skipped; ':' may stand for '='; keys and values are trimmed).
    /// </summary>
    public class Properties
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Reads the pairs from the stream, over any read before.
        /// </summary>
        public void Load(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#' || line[0] == '!')
                    {
                        continue;
                    }
                    int split = line.IndexOfAny(new char[] { '=', ':' });
                    if (split < 0)
                    {
                        values[line] = string.Empty;
                    }
                    else
                    {
                        values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
            }
        }

        /// <summary>
        /// The value of the key, or null when the file has no such key.
        /// </summary>
        public string Get(string key)
        {
            string value;
            return (key != null && values.TryGetValue(key, out value)) ? value : null;
        }
    }
}
