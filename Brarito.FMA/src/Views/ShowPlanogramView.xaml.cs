using System.IO;
using System.Windows;
using System.Windows.Documents;
using Brarito.Controls;
using Brarito.FMA.Models;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Planogram;

namespace Brarito.FMA.Views
{
    /// <summary>
    /// A planogram: an XPS one in the document viewer, any other in the text box, read from the model's
    /// (ShowPlanogramViewModel's) RTF bytes.
    /// </summary>
    [ThemedControl(ThemeName = Constants.ThemeNames.BraritoClassic, ControlName = Constants.ControlNames.ShowPlanogramView)]
    public partial class ShowPlanogramView
    {
        public ShowPlanogramView()
        {
            InitializeComponent();
        }

        private void ShowPlanogramView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = DataContext as ShowPlanogramViewModel;
            bool xps = model?.FileType == FileType.Xps_V1;
            XpsViewer.Visibility = xps ? Visibility.Visible : Visibility.Collapsed;
            TextViewer.Visibility = xps ? Visibility.Collapsed : Visibility.Visible;
            TextViewer.Document = new FlowDocument();
            if (!xps && model?.rtfDocument != null)
            {
                var content = new TextRange(TextViewer.Document.ContentStart, TextViewer.Document.ContentEnd);
                content.Load(new MemoryStream(model.rtfDocument), DataFormats.Rtf);
            }
        }

        /// <summary>
        /// The model's DocumentScaling (in the viewer's Tag) applied to the document viewer.
        /// </summary>
        private void XpsViewer_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            switch (XpsViewer.Tag)
            {
                case DocumentScaling.FitWidth:
                    XpsViewer.FitToWidth();
                    break;
                case DocumentScaling.FitHeight:
                    XpsViewer.FitToHeight();
                    break;
                default:
                    XpsViewer.Zoom = 100;
                    break;
            }
        }
    }
}
