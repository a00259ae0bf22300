/*
 * Names each driver operation; CommandException carries it to show which command failed. Values
 * follow declaration order, so inserting a member renumbers every member after it.
 */
namespace AN.Drivers.Variable.Enums
{
    public enum DriverCommand
    {
        Test, Connect, GetStatus, GetTime, SetTime, GetCalibrationStatus,
        Measure, Download,  
        WorklistRetrieve, WorklistGetItem, WorklistClear,
        WorklistUpdateItemName, WorklistUpdateItemOrder, WorklistSet, WorklistCreateItem, WorklistDeleteItem,
        GetSettings, SetSettings, GetModel, GetLibrary,
        WorklistUpdateItem, GetDeviceStatistics, GetDeviceType, SetDeviceType, GetContactInfo, GetDiagnostics, UpdateFirmware
    }
}
