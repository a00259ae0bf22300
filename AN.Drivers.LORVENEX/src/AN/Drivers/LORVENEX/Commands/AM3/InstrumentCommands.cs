namespace AN.Drivers.LORVENEX.Commands.AM3
{
    /// <summary>
    /// Command codes for the AM3 protocol, sent as 16-bit values, so every code must fit in a
    /// ushort. Codes are not in numeric order, so check for clashes before adding one.
    /// </summary>
    internal enum InstrumentCommands: ushort
    {
        INSTRUMENT_INFO =               0x0000, //INSTRUMENT_INFO
        VERSIONS =                      0x0001, //VERSIONS
        SWITCHOFF_TIME =                0x0002,
        CALIBRATION_STATUS =            0x0003, //Calibration Status
        INSTRUMENT_TIME =               0x0005, //Read time and date
        /// <summary>
        /// Entries marked "Dont use" stay defined so the numeric code is reserved and recognisable,
        /// not to be sent.
        /// </summary>
        UNIT_FLAGS =                    0x000C, //Flags of Unit, has a native C-Function Dont use
        RESET =                         0x0013, //Restore Factory Settings Dont use
        CURRENT_DATETIME_STRING =       0x001A, //Get Current Date/Time as String

        GET_CHINESE_MODE =              0x002C,
        SET_CHINESE_MODE =              0x002D,

        /// <summary>
        /// This code is 0x0111, far from the 0x001A string variant, so the two date/time commands
        /// are not adjacent.
        /// </summary>
        CURRENT_DATETIME =              0x0111, //Get Current Date/Time as Numbers Dont use
        PIN_CONTROL =                   0x0007,    //PIn control 
        PIN_CHECK =                     0x0025,    //pin-calibration 

        /// <summary>
        /// Each temperature pair uses a MEASURE code to trigger a reading and a separate GET code
        /// to fetch it, so the GET code should follow the MEASURE code.
        /// </summary>
        MEASURE_TEMPERATURE_UNIT =      0x0030,
        GET_TEMPERATURE_UNIT =          0x0027,
        MEASURE_TEMPERATURE_SURFACE =   0x0031,
        GET_TEMPERATURE_SURFACE =       0x0028, 

        MEASURE =                       0x00ca, //Take a measurement Dont use
        CHECK_SPECTRO_ERROR =           0x00e1, //Check for spectro errors Dont use

        GET_SPECTRUM =                  0x00f5, //return spectrum data

        COLOR_WHITE_CALIBRATION =       0x00E4, //Make a white Calibration
        COLOR_BLACK_CALIBRATION =       0x00E3, //Check a black Calibration
        GET_VOLTAGES =                  0x00D6, //Get LED Voltages Dont use
        GET_LAST_CALIBRATION_DATE =     0x00F7, //Get the date of the last (color) calibration

        GET_LAST_CYANCHECK_DATE =       0x00FC, //Get the date of the last Cyan check
        MEAS_STATE =                    0x00FE, //Gibt bei der Messung aktuellen Meßzustand aus
        SET_CALIBRATION_INTERVAL =      0x00F8, //Set interval for color measurement verification Dont use
        SET_CYANCHECK_INTERVAL =        0x00FD, //Set interval for cyan check
        GET_CYANCHECK_INTERVAL =        0x0100, //Get interval for cyan check
        GET_CALIBRATION_INTERVAL =      0x00F9, //Get interval for color measurement verification
        GET_QCAL_CHECKDATE =            0x0109,
        SET_QCAL_CHECKDATE =            0x010A, 

        CYANCHECKRESULT =               0x0103,
        TEMPERATURE_SURFACE_LASTREADING =               0x0107,
        /// <summary>
        /// The unit last reading sits at 0x000D while the surface last reading is at 0x0107; the
        /// two do not follow a common pattern.
        /// </summary>
        TEMPERATURE_UNIT_LASTREADING =  0x000D,

        SEND_DATALNGCODE =              0x00ff, //Send Language code

        /// <summary>
        /// List transfers use a FIRST command then repeated NEXT commands; the NEXT code is always
        /// FIRST plus one.
        /// </summary>
        CMDDOWNLOADWORKLISTFIRST =      0x1000, //send an job element
        CMDDOWNLOADWORKLISTNEXT =       0x1001, 
        CMDUPLOADWORKLISTFIRST =        0x1002, //get an an job element
        CMDUPLOADWORKLISTNEXT =         0x1003, 
        CMDDOWNLOADCARLISTFIRST =       0x1004, //send an car element
        CMDDOWNLOADCARLISTNEXT =        0x1005, 
        CMDUPLOADCARLISTFIRST =         0x1006, //get an car element
        CMDUPLOADCARLISTNEXT =          0x1007,
        GETWORKLISTITEMSCOUNT =         0x1008, //Get count of element in job- or car-list
        CMDCLEARWORKLIST =              0x1013, //Clear the job list
        CMDCLEARCARLIST =               0x1014, //Clear the car list
        CMDCLEARMEASUREMENTS =          0x1015, //Clear the measurements
    }
}
