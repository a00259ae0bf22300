/*
 * Gathers SignalR connection settings: two URLs, the hub name, and enums naming the events and
 * methods used with the hub.
 */
namespace AN.InstrumentManager.Common.Infos
{
    public static class SignalRServerInfo
    {
        /// <summary>
        /// The URLs are expression-bodied, so they cannot be reassigned, unlike HubName.
        /// </summary>
        public static string Url => "https://hub.devicecloud.example:10777/"; 

        public static string InternalUrl => "http://127.0.0.1:10771/"; 

        public static string HubName = "InstrumentManagerHub";

        /// <summary>
        /// Members have no explicit values, so their numbers follow declaration order from zero,
        /// and reordering changes them.
        /// </summary>
        public enum Events
        {
            RegisterEvent,
            GetWorklistEvent,
            SetWorklistEvent,
            GetActiveInstrumentsAndWorklistsEvent,
            SetActiveInstrumentEvent,
            ConnectionChangedEvent,
            CloseEvent,
            NotifyEvent,
            NotifySyncEvent
        }

        public enum Methods
        {
            Register,
            GetWorklist,
            SetWorklist,
            GetActiveInstrumentsAndWorklists,
            SetActiveInstrument,
            ShowNotification,
            ExitInstrumentManager,
            Unregister
        }
    }
}
