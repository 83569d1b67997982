using System.Collections.Generic;
using Brarito.Core;

namespace Brarito.KioskEngine.ComponentModel
{
    public class ErrorList : List<Error>
    {
        /// <summary>
        /// Whether an entry has that code.
        /// </summary>
        public bool ContainsCode(string code)
        {
            return Exists(error => error.Code == code);
        }

        /// <summary>
        /// The entries that are errors, not warnings.
        /// </summary>
        public int ErrorCount
        {
            get { return FindAll(e => !e.IsWarning).Count; }
        }

        public bool ContainsError()
        {
            return Exists(e => !e.IsWarning);
        }

        public void ToLogHelper()
        {
            foreach (Error error in this)
            {
                LogHelper.Instance.Log(error.ToString(), LogEntryType.Error);
            }
        }
    }
}
