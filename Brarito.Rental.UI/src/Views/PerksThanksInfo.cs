using System;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The parameter of the perks thanks view: its texts, the image on top, whether the perks icons
    /// show, and the continue and analytics actions.
    /// </summary>
    public class PerksThanksInfo
    {
        public enum ImageType
        {
            Free,
            Tick,
            Success
        }

        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string CommentText { get; set; }
        public ImageType TopImage { get; set; }
        public bool ShowPerksIcons { get; set; }
        public Action ContinueAction { get; set; }
        public Action<AnalyticsTypes> AnalyticsAction { get; set; }
    }
}
