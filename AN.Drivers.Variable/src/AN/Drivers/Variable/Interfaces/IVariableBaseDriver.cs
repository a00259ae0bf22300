/*
 * Public contract of the instrument driver, covering discovery, connection, events and device
 * operations. Callers find instruments with GetInstruments or GetInstrument, connect one with
 * Connect, and then call the status, calibration, measurement and worklist operations. Command
 * progress is reported through the three command events, and port changes are reported through
 * ConnectionChanged. The driver is disposable, so its resources are released by Dispose.
 */
using System;
using System.Collections.Generic;

using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.EventArgs;
using AN.Drivers.Variable.Info;

using AN.Serialization.Instruments.Variable;

namespace AN.Drivers.Variable.Interfaces
{
    public interface IVariableBaseDriver : IDisposable
    {
        bool EnableInstrumentAutoDetection { get; set; }
        VariableConnection CurrentConnection { get; }

        // Device detection and connection
        VariableConnection CreateConnection(SetupInformation setupInfo);
        IEnumerable<VariableConnection> GetInstruments(bool rescan = false);
        /// <summary>
        /// This overload takes rescan, auto detection and a port name filter explicitly, while the
        /// shorter form defaults rescan to false.
        /// </summary>
        IEnumerable<VariableConnection> GetInstruments(bool rescan, bool enableAutoDetection, string portNameFilter);
        VariableConnection GetInstrument(ushort portNumber, bool rescan = false);
        void Connect(VariableConnection connection);
        void Disconnect(VariableConnection connection = null);
        bool IsConnected();
        bool IsCalibrated();

        // Events
        event InstrumentConnectionHandler CommandExecutionStarted;
        event InstrumentConnectionHandler CommandExecutionFailed;
        event InstrumentConnectionHandler CommandExecutionFinished;
        event EventHandler<PortsChangedEventArgs> ConnectionChanged;

        // Instrument operations
        string TestCommand(string cmd, bool hasMultilineResponse);
        IVariableInstrumentStatus GetInstrumentStatus();
        IVariableCalibrationStatus GetCalibrationStatus();
        DateTime GetTime();
        bool SetWorklistItemLabelsSetting(string worklistItemLabel1, string worklistItemLabel2);
        bool SetCalibrationDurationSettings(int? calibrationValidPeriodInMinutes, int? greenCheckValidPeriodInMinutes);
        IDeviceSettings GetSettings();

        /// <summary>
        /// Calibration calls return success and pass the captured measurement out.
        /// </summary>
        bool CalibrateWhite(out AmxMeasurement calibrationMeasurement);
        bool CalibrateGreen(out AmxMeasurement calibrationMeasurement);
        AmxMeasurement DownloadCalibrationMeasurement(Enums.DownloadCalibrationType downloadCalibrationType);
        AmxMeasurement DownloadLastMeasurement(bool downloadHistogram = false);
        /// <summary>
        /// Both flags are optional: unless the caller says otherwise, no histogram is downloaded
        /// and calibration is required.
        /// </summary>
        AmxMeasurement Measure(bool downloadHistogram = false, bool requireCalibration = true);
        
        WorklistRecord PerformWorklistMeasurement(int worklistItemId, bool requireCalibration = true);

        WorklistRecord CreateWorklistItem(string name);
        WorklistRecord CreateWorklistItem(string name, string label1, string label2);
        Worklist SetWorklist(string[] worklistItems);
        Worklist GetWorklist();
        WorklistRecord GetWorkListItem(int id);
        WorklistRecord UpdateWorklistItemName(int id, string newName);
        WorklistRecord UpdateWorklistItemOrder(int id, int newOrder);
        Worklist DeleteWorklistItem(int id);
        bool ClearWorklist();
    }
}
