/*
 * Binding source for the planogram picker's list and its close, select and sync commands.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.Planogram;
using Brarito.Rental.UI;

namespace Brarito.FMA.Models
{
    public class SelectPlanogramViewModel
    {
        /// <summary>
        /// Empty by default, so a missing planogram service leaves an empty list.
        /// </summary>
        public IEnumerable<Planogram> Planograms { get; set; } = new List<Planogram>();
        public DynamicRoutedCommand CloseCommand { get; set; }
        public DynamicRoutedCommand SelectCommand { get; set; }
        public DynamicRoutedCommand ForceSyncCommand { get; set; }
    }
}
