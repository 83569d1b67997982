/*
 * Formats program results as single text lines and pushes them onto the active execution context's
 * stack through one shared instance. Every overload funnels into CreateResult.
 */
using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
    /// <summary>
    /// Pushes program results onto the active context's stack as
    /// RESULT|code|deck|slot|item id|message|time stamp (empty fields where a result has no value).
    /// </summary>
    public class ResultHelper
    {
        public static ResultHelper Instance { get { return Singleton<ResultHelper>.Instance; } }

        public void CreateInfoResult(string code, string message)
        {
            CreateResult(code, message, null, null, null);
        }

        public void CreateInfoResult(string code, string message, string itemId)
        {
            CreateResult(code, message, null, null, itemId);
        }

        public void CreateCameraCaptureErrorResult()
        {
            CreateResult("CameraCaptureError", "The camera failed to capture an image.", null, null, null);
        }

        public void CreateResult(string code, string message, int? deck, int? slot, string itemId)
        {
            // string.Join writes a null deck, slot or id as an empty field, and the time stamp is
            // local time in the sortable s format. Example: code ItemVended at deck 3, slot 12
            // gives prefix|ItemVended|3|12|id|message|time.
            ExecutionEngine.Instance.ActiveContext.PushTop(string.Join("|", ResultConstants.ResultPrefix, code, deck, slot, itemId, message, DateTime.Now.ToString("s")));
        }

        private ResultHelper()
        {
        }
    }
}
