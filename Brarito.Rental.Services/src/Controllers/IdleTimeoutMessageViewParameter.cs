/*
 * Holds what the idle prompt needs from its caller: the Yes and No callbacks and the name of the
 * session timer to suspend.
 */
using System;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers
{
      public class IdleTimeoutMessageViewParameter
      {
            public Action YesAction { get; set; }
            public Action NoAction { get; set; }
            public string IdleTimerName { get; set; }

            internal IdleTimeoutMessageViewModel ViewModel { get; set; }
      }
}
