using System.IO;
using System.Text.RegularExpressions;

namespace Brarito.Core
{
    /// <summary>
    /// Replaces, in every match of a pattern, the text of one named group; the file is copied to
    /// "&lt;path&gt;.&lt;backupExtension&gt;" first when a backup is asked for.
    /// </summary>
    public class RegExFileEditor
    {
        private readonly string _path;
        private readonly bool _backup;
        private readonly string _backupExtension;

        public RegExFileEditor(string path, bool backup, string backupExtension)
        {
            _path = path;
            _backup = backup;
            _backupExtension = backupExtension;
        }

        public void Replace(string pattern, string token, string newValue)
        {
            var text = File.ReadAllText(_path);
            var result = Regex.Replace(text, pattern, match =>
            {
                var group = match.Groups[token];
                if (!group.Success)
                {
                    return match.Value;
                }
                var start = group.Index - match.Index;
                return match.Value.Substring(0, start) + newValue + match.Value.Substring(start + group.Length);
            });
            if (_backup)
            {
                File.Copy(_path, _path + "." + _backupExtension, true);
            }
            File.WriteAllText(_path, result);
        }
    }
}
