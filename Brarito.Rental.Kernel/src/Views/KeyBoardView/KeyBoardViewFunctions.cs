/*
 * Exposes a named kernel function that builds a keyboard view for a page, wires the caller's
 * validate, next and cancel callbacks into it, then shows its email layout.
 */
using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Kernel.Views.KeyBoardView {
    public class KeyBoardViewFunctions {
        #region Methods
        [ KernelFunction(Name = "kernel.keyboard_show") ]
        internal static void Show( string pageName,
                                   bool isAda, 
                                   bool isSpanish, 
                                   string cancelText,
                                   Func<string, string> onValidate, 
                                   Action onNext, 
                                   Action onCancel ) {
            var view = new KeyboardViewUI( pageName, isAda, isSpanish ) { CancelButtonText = cancelText };

            view.RegisterValidate( onValidate );
            view.RegisterNext( onNext );
            view.RegisterCancel( onCancel );
            // The callbacks are all registered before the layout is displayed, so they are already
            // attached when the view appears.
            view.DisplayEmailLayout();
        }
        #endregion
    }
}
