/*
 * Message classes for the MVVM Light messenger that ask the tray UI to show a notification,
 * refresh its instrument or work lists, switch its icon, or announce a version; the two empty ones
 * carry meaning by their type alone.
 */
#nullable disable
namespace AN.InstrumentManager.UI.Messages
{
    using GalaSoft.MvvmLight.Messaging;
    using System.Diagnostics;

    public class NotifyTrayUIMessage : MessageBase
    {
        public string NotifyText { get; set; }

        public EventLogEntryType NotifyLevel { get; set; }
    }

    public class UpdateTrayUIInstrumentListMessage : MessageBase
    {
    }

    public class UpdateTrayUIWorkListMessage : MessageBase
    {
    }

    public class SetTrayUIIconMessage : MessageBase
    {
        public bool InSyncState { get; set; }
    }

    public class UpdateMessage : MessageBase
    {
        public string Version { get; set; }
    }
}
