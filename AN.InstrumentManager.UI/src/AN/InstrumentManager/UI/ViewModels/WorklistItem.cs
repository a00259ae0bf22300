/*
 * Pairs a description with the visibility of an accompanying image.
 */
using System.Windows;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class WorklistItem
    {
        public string Description { get; set; }

        public Visibility ImageVisibility { get; set; }
    }
}
