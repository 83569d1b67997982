using System.IO;
using System.Text.RegularExpressions;

namespace Brarito.Core
{
    /// <summary>
    /// Edits a text file in place, optionally keeping the original as "file.backupExtension".
    /// </summary>
    public class RegExFileEditor
    {
        private readonly string m_filePath;
        private readonly bool m_backup;
        private readonly string m_backupExtension;

        public RegExFileEditor(string filePath, bool backup, string backupExtension)
        {
            m_filePath = filePath;
            m_backup = backup;
            m_backupExtension = backupExtension;
        }

        /// <summary>
        /// In every match of pattern, replaces token with newValue.
        /// </summary>
        public void Replace(string pattern, string token, string newValue)
        {
            string text = File.ReadAllText(m_filePath);
            if (m_backup)
                File.Copy(m_filePath, m_filePath + "." + m_backupExtension, true);
            File.WriteAllText(m_filePath, Regex.Replace(text, pattern, m => m.Value.Replace(token, newValue)));
        }
    }
}
