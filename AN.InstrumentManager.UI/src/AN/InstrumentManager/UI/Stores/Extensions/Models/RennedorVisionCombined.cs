/*
 * One row for either a configured TCP connection or a discovered scale, told apart by
 * IsDiscovered.
 */
namespace AN.InstrumentManager.UI.Stores.Extensions.Models
{
    public class RennedorVisionCombined
    {
        public System.Guid? Id;
        public string SerialNumber;
        public string Name;
        public string TcpAddress;
        public bool IsDiscovered;
    }
}
