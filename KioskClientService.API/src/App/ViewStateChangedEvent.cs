/*
 * Describes a kiosk view transition: the kind of change and the views it went from and to. Scrub
 * returns compact JSON of the whole event.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.App
{
    public enum ViewStateChangedType
    {
        Reset,
        ShowErrors,
        Pop,
        ClearCache,
        PopDiscard,
        EnterTopOfStock,
        Push
    }
    public class ViewStateChangedEvent : EventArgs, IMessageScrub
    {
        #region Properties
        /// <summary>
        /// Serialises Type as its name, e.g. "Push", instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ViewStateChangedType Type { get; set; }

        public string FromView { get; set; }

        public string ToView { get; set; }
        #endregion

        #region Public Methods
        public object Scrub()
        {
            return this.ToJson();
        }
        #endregion
    }
}
