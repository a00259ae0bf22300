/*
 * Error codes the instrument reports. Every code except NO_ERROR counts up from 0x0100, so
 * ERROR_MISSING_CMD is 0x0101 and ERROR_INVALID_IO_PORT is 0x0116.
 */
namespace AN.Drivers.Variable.Enums
{
    // Error codes from interface document 5530000001029 F
    public enum AMXErrorCodes
    {
        NO_ERROR = 0x0000,
        ERROR_INVALID_JSON = 0x0100,
        /// <summary>
        /// Values are implicit, so inserting a member shifts every later code and breaks matching
        /// with device replies.
        /// </summary>
        ERROR_MISSING_CMD,
        ERROR_CMD_NOT_FOUND,
        ERROR_JSON_MISSING_KEY,
        ERROR_M_HISTORY_REQ_FAIL,
        ERROR_INVALID_IMG_FMT,
        ERROR_INVALID_CAMERA_ANGLE,
        ERROR_MISSING_CHECKSUM,
        ERROR_STORE_TO_DISK_FAIL,
        ERROR_CHECKSUM_FAIL,
        ERROR_MEASURE_TIMEOUT,
        ERROR_USB_TIMEOUT,
        ERROR_MEASURE_FAULT,
        ERROR_WORKLIST_REQ_FAIL,
        ERROR_NO_DATA,
        ERROR_FAIL_CAL_OVERWRITE,
        ERROR_NOT_CALIBRATED,
        ERROR_INTERNAL,
        ERROR_BLE_FAILURE,
        ERROR_CAL_THRESHOLD_FAIL,
        ERROR_BLE_MTU_FAIL,
        ERROR_DEVICE_NEEDS_TIME,
        ERROR_INVALID_IO_PORT,
    }
}
