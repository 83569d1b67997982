/*
 * Loads the member points markup and gets its speech control from a delegate on the bound view
 * model, not from the control itself.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The member points view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MemberPointsView")]
    public partial class MemberPointsViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public MemberPointsViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null or differently typed DataContext makes this null, and the speech request below
        /// then returns null too.
        /// </summary>
        private MemberPointsModel Model => DataContext as MemberPointsModel;

        public override ISpeechControl GetSpeechControl()
        {
            // The delegate is invoked on each request, so the model decides its answer at that
            // moment.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
