using System.Diagnostics;
using AN.InstrumentManager.UI.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace AN.InstrumentManager.UI.Helpers
{
    /// <summary>
    /// Provides methods to help in updating UI via message
    /// </summary>
    public static class MessageHelper
    {
        /// <summary>
        /// Sends the message to Send Notification to TrayUI toward UI.
        /// This displays the balloon notification on the system tray icon.
        /// </summary>
        /// <param name="notifyText">Notification text of system tray icon</param>
        /// <param name="notifyLevel">Notification level of system tray icon</param>
        public static void NotifyTrayUI(string notifyText, EventLogEntryType notifyLevel)
        {
            // Messenger.Default delivers only to recipients registered for NotifyTrayUIMessage.
            // With no recipient registered, nothing is shown.
            Messenger.Default.Send(new NotifyTrayUIMessage { NotifyText = notifyText, NotifyLevel = notifyLevel });
        }

        /// <summary>
        /// Sends the message to Send Notification to TrayUI toward UI.
        /// This displays the balloon notification on the system tray icon.
        /// </summary>
        /// <param name="notifyAction">Notification action are a brief tip directed towards the user</param>
        /// <param name="notifyText">Notification text of system tray icon</param>
        /// <param name="notifyLevel">Notification level of system tray icon</param>
        public static void NotifyTrayUI(string notifyAction, string notifyText, EventLogEntryType notifyLevel)
        {
            // The action and text are joined as "action:", a newline, then the text. For example
            // "Sync" and "Done" become "Sync:" and "Done" on two lines.
            Messenger.Default.Send(new NotifyTrayUIMessage { NotifyText = $"{notifyAction}:{System.Environment.NewLine}{notifyText}", NotifyLevel = notifyLevel });
        }

        /// <summary>
        /// Sends the message to Set TrayUIIcon to Sync state toward UI.
        /// This switches the System Tray Icon to Sync Icon.
        /// </summary>
        public static void SetTrayUIIconSync()
        {
            // Sync and reset send the same message type, and only InSyncState tells them apart.
            // Receivers must read that flag.
            Messenger.Default.Send(new SetTrayUIIconMessage { InSyncState = true });
        }

        /// <summary>
        /// Sends the message to Reset TrayUIIcon toward UI.
        /// This switches the System Tray Icon to ON Icon.
        /// </summary>
        public static void ResetTrayUIIcon()
        {
            Messenger.Default.Send(new SetTrayUIIconMessage { InSyncState = false });
        }

        /// <summary>
        /// Send the message to Update Tray UI Instrument List toward UI.
        /// This updates the Instrument Manager TrayUI Tray Menu Instrument List, Instrument Claimed or Released.
        /// </summary>
        public static void UpdateTrayUIInstrumentList()
        {
            // The message carries no data, so receivers must fetch the current list themselves.
            Messenger.Default.Send(new UpdateTrayUIInstrumentListMessage());
        }

        /// <summary>
        /// Send the message to Update Tray UI Work List toward UI.
        /// This updates the Instrument Manager TrayUI Tray Menu Work List, New Work Added.
        /// </summary>
        public static void UpdateTrayUIWorkList()
        {
            Messenger.Default.Send(new UpdateTrayUIWorkListMessage());
        }

        /// <summary>
        /// Send the message to Update toward UI.
        /// This asks UI to prepare update operation. 'UpdateMessage' deals with immediate cancelation & quit process
        /// </summary>
        /// <param name="version">The downloaded update version</param>
        public static void StartUpdate(string version)
        {
            // The version is passed through as given, without any check.
            Messenger.Default.Send(new UpdateMessage { Version = version });
        }
    }
}
