using System;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The welcome view: help, or start in the chosen language and accessibility mode.
    /// </summary>
    public class WelcomeViewModel
    {
        public event Action NavigateHelp;
        public event Action<bool, bool> NavigateStart;

        public void ProcessNavigateHelp()
        {
            NavigateHelp?.Invoke();
        }

        public void ProcessNavigateStart(bool isSpanish, bool isAda)
        {
            NavigateStart?.Invoke(isSpanish, isAda);
        }
    }
}
