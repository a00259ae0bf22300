/*
 * Holds a page size as two doubles, X and Y.
 */
namespace AN.InstrumentManager.UI.ViewModels
{
    public class PrintPageSizeViewModel
    {
        public double SizeX { get; set; }
        public double SizeY { get; set; }
    }
}
