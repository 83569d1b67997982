/*
 * Carries a popup's text and the action Continue runs.
 */
using System;

namespace Brarito.FMA.Controllers
{
    public class PopupMessageViewParameters
    {
        public string MessageText { get; set; }
        public Action ContinueAction { get; set; }
    }
}
