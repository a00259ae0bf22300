/*
 * Collects shared name strings for the service, its description, the tray application, the hub,
 * the log file and a worklist record prefix; the fields are static but not readonly, so any code
 * can reassign them.
 */
namespace AN.InstrumentManager.Common.Infos
{
    public static class InstrumentManagerInfo
    {
        public static string WorklistRecordDesc = "Car - ";
        public static string TrayUIAppName = "IM.Tray.UI";
        public static string SignalRHub = "IM.SignalR.Hub";
        public static string ServiceName = "Instrument Manager";
        public static string ServiceDescription = "Provides communication between instruments and client applications.";
        public static string LogFileName = "InstrumentManager.log";
    }
}
