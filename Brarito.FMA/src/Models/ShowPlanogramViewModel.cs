/*
 * Binding source for the planogram document view. Its plain properties are set once on entry, and
 * one dependency property, DocumentScaling, lets the view observe scaling changes. Only
 * DocumentScaling changes after the model is bound.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Brarito.Controls;
using Brarito.Rental.Model.Planogram;
using Brarito.Rental.UI;

namespace Brarito.FMA.Models
{
    internal class ShowPlanogramViewModel : DependencyObject
    {
        public DynamicRoutedCommand SelectCommand { get; set; }
        public DynamicRoutedCommand CloseCommand { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public FileType FileType { get; set; }
        public IDocumentPaginatorSource XpsDocumentSource { get; set; }
        public byte[] rtfDocument { get; set; }

        public DynamicRoutedCommand FitWidthCommand { get; set; }
        public DynamicRoutedCommand FitHeightCommand { get; set; }
        public DynamicRoutedCommand DefaultScaleCommand { get; set; }

        /// <summary>
        /// Reads and writes go through Dispatcher.Invoke so callers on any thread can use them,
        /// because a DependencyObject may only be touched on the thread that created it.
        /// </summary>
        public DocumentScaling DocumentScaling
        {
            get
            {
                return this.Dispatcher.Invoke(() => (DocumentScaling)this.GetValue(ShowPlanogramViewModel.DocumentScalingProperty));
            }
            set
            {
                this.Dispatcher.Invoke(() => 
                {
                    this.SetValue(ShowPlanogramViewModel.DocumentScalingProperty, value);
                });
            }
        }

        /// <summary>
        /// Defaults to DocumentScaling.Default until a scaling command sets it.
        /// </summary>
        private static DependencyProperty DocumentScalingProperty = DependencyProperty.Register(nameof(DocumentScaling), typeof(DocumentScaling), typeof(ShowPlanogramViewModel), new PropertyMetadata(DocumentScaling.Default));
    }
}
