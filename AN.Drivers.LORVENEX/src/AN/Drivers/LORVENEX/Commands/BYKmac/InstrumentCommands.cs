/*
 * Gives each instrument command a 16-bit code. Because the underlying type is ushort, casting a
 * member yields that code, and every value must stay within 0x0000 to 0xFFFF. Each member has an
 * explicit value, so members can be moved or inserted without shifting any code, and the list is
 * neither sorted nor strictly grouped by value. The block at the end adds second names that reuse
 * earlier members, so turning a number back into a name can land on any of the names that share
 * it.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Unlike the other command sets this enum is public. Several names share one value, such as
    /// CHECK_SPECTRO_ERROR and GET_SPECTRO_MEASUREMENT_ERROR_STATUS at 0x00e1, and CMDCLEARWORKLIST
    /// and CMDCLEARJOBLIST at 0x151e.
    /// </summary>
    public enum InstrumentCommands:ushort
    {
        /// <summary>
        /// VERSIONS is the lowest code at 0x0001 and no member uses 0x0000, so
        /// default(InstrumentCommands) matches no named command.
        /// </summary>
        VERSIONS =                              0x0001, //VERSIONS
        SWITCHOFF_TIME =                        0x0002, //SWITCHOFF_TIME
        /// <summary>
        /// CALIBRATION_STATUS is also reachable as WHITE_CALIBRATION_AVAILABLE further down; both
        /// names carry 0x0003.
        /// </summary>
        CALIBRATION_STATUS =                    0x0003, //CALIBRATION_STATUS
        INSTRUMENT_TIME =                       0x0005, //Lokale Instrumenten Zeit
        /// <summary>
        /// UNIT_FLAGS shares 0x000c with SET_USER from the alias block, so a switch can have a case
        /// for only one of the two names.
        /// </summary>
        UNIT_FLAGS =                            0x000c, //Flags of Unit not needed
        GET_CATALOG =                           0x0011, //Get static catalog informations
        RESET =                                 0x0013, //Restore Factory Settings not needed
        SET_BEEPER_ON_OFF =                     0x0015, //Aktiviert den Beeper
        NUMBER_TOTAL_READINGS =                 0x0018, //Zeigt die Anzahl aller durchgeführten Messungen an
        CURRENT_DATETIME =                      0x001a, //Zeigt die aktuelle Zeit an im String Format"MM/DD/YY hh:mm:ss"
        PIN_CALIBRATION =                       0x0022, //Pin-Kalibrierung
        AUTOFIRE =                              0x0035, //Autofire control
        DISPLAYVALUESCONTROL =                  0x0036, //DisplayValues control
        INPUTNAMECONTROL =                      0x0037, //InputName control
        /// <summary>
        /// SET_PINCONTROL is 0x0047 and PIN_CONTROL is 0x0048; they are different commands.
        /// </summary>
        SET_PINCONTROL =                        0x0047, //Pin control.
        PIN_CONTROL =                           0x0048, //Aktiviert die Pin Kontrolle
        /// <summary>
        /// PIN_CHECK is declared after the two pin-control members, but its code 0x0025 sits below
        /// both and above PIN_CALIBRATION at 0x0022, so list order says nothing about code order.
        /// </summary>
        PIN_CHECK =                             0x0025, //Schaltet die Pin-Kalibrierung 
        /// <summary>
        /// Codes in this part are not listed in numeric order: GET_IMAGE_HIST at 0x0069 comes
        /// before GET_IMAGE_8BIT at 0x0065, and CAMERA_WHITE_CALIBRATION at 0x006c is declared much
        /// later.
        /// </summary>
        TAKE_IMAGE =                            0x0064, //Nimmt ein Foto im angegebenen Kamerawinkel auf
        GET_IMAGE_HIST =                        0x0069, //Liest die im BYKmac gespeicherte Grauwert-Histogramm Daten zum letzten Foto aus
        /// <summary>
        /// The 8-bit image read is 0x0065 and the 10-bit histogram is 0x0099, so the codes are not
        /// grouped by data width.
        /// </summary>
        GET_IMAGE_8BIT =                        0x0065, //Liest die im BYKmac gespeicherten Bilddaten eines Fotos (8 Bit-Datensatz)
        GET_IMAGE_HIST_10BIT =                  0x0099, //Reads the image histogram data (10bit) which are stored in the instrument. 
        DARK_VALUE =                            0x0066, //Liest und stellt diverse Systemdaten der Kamera für Kundendienstzwecke zusammen
        CAMERA_ANGLE_75 =                       0x0067, //Aktiviert die 75°-Kamera zur Messung des flop-Index
        /// <summary>
        /// EXPOSURE_TIME is one of four exposure-related codes, alongside GET_CAMERA_EXP at 0x00a2,
        /// FIX_EXPOSURE at 0x0139 and SET_EXPOSURE at 0x013f; none of them is derived from another.
        /// </summary>
        EXPOSURE_TIME =                         0x0068, //Stellt die Kameraeinstellungen
        GET_DARK_IMAGE =                        0x006f, //Liest das im BYKmac gespeicherte Dark-Foto aus
        TAKE_ALL_IMAGES =                       0x006a, //Nimmt drei Fotos mit verschiedenen Kamerawinkeln nacheinander auf
        GET_HISTOVALUES =                       0x006b, //Für interne Zwecke nicht implementiert
        GET_CAMERA_FLAGS =                      0x006d, //Diverse Kameraflags und letzte Belichtungszeit
        GET_CAMERA_CALIBRATION_DATE =           0x0076, //Liest das Datum der letzten Weißkalibrierung der Kamera
        GET_CAMERA_NUMBER_OF_CALIBRATIONS_ID =  0x0079, //Liest Anzahl der Weißkalibrierungen der aktuellen Kamera
        CAMERA_MEASUREMENT_STATUS =             0x007b, //Prüft die Plausibilität der Foto- und optischen Messung
        CHECK_CAMERA_ERROR =                    0x007c, //Zeigt die Fehlercodes der vorangegangenen Foto- und optischen Messung
        GET_TEXTURE_VALUES_FENBELIX =               0x0083, //Liefert die Texturwerte aus der letzten Foto- und optischen Kombimessung
        /// <summary>
        /// GET_ID_OF_TEXTURE_ALGORITHM and TEXTURE_CONSTANTS sit next to each other at 0x0086 and
        /// 0x0087, and TEXTURE_CONSTANTS is also named INITMULTIMETRIC_COMMAND below.
        /// </summary>
        GET_ID_OF_TEXTURE_ALGORITHM =           0x0086, //Liefert die Programmversion der Textur-Berechnung
        TEXTURE_CONSTANTS =                     0x0087, //Übertrag von internen Parametern für die Texturberechnung
        /// <summary>
        /// VIUPS_RAW at 0x0097 and VIUPS_COR at 0x009e are separate codes, so the raw and the
        /// corrected reading need two different commands.
        /// </summary>
        VIUPS_RAW =                             0x0097, //Bestimmt den CIE-L*a*b*-Wert, sowohl mit Pins wie ohne Pins
        /// <summary>
        /// Getter and setter codes follow no single rule. This read at 0x009b pairs with
        /// SET_QCAL_CAMERA_APPROVALDATE at 0x009c, one higher, and GET_COLOR_QCAL_FLAG_DATE 0x0109
        /// pairs with 0x010a in the same way. But GET_AMBIENT_LIGHT_LIMIT 0x00fb is set through
        /// 0x011a, and GET_OPERATION_MODE 0x0266 pairs with 0x019c.
        /// </summary>
        GET_CAMERA_QCAL_APPROVAL_DATE =         0x009b, //Liest das Datum der letzten Weißkalibrierung der Kamera
        GET_COLOR_QCAL_FLAG_DATE =              0x0109, // Diese Funktion liest das Datum der letzten erfolgreichen Qualitätsprüfung der optischen Einheit zur Verfügung.
        VIUPS_COR =                             0x009e, //Bestimmt den CIE-L*a*b*-Wert, sowohl mit Pins wie ohne Pins, 
                                            //(nur wenn COLORCAL_FLAG_VIUPSCOR_APPROVED
        GET_CAMERA_EXP =                        0x00a2, //Belichtungszeit der Kamera
        MEASURE_COLOR_TEXTURE =                 0x00a3, //Optische Messung mit Texturauswertung
        GET_TEXTURE_VALUES_OEM =                0x00a7, //Liefert die Texturwerte aus der letzten Foto- und optischen Kombimessung
        CALC_TEXTURE =                          0x00A9, //Sendet die Spektraldaten zum BYKmac, rechnet dort die Texturwerte aus und liefert sie zurück.
        /// <summary>
        /// POWER_LED has no comment of its own; IS_POWERLED_BOARD_PRESENT in the alias block
        /// resolves to the same 0x00c6.
        /// </summary>
        POWER_LED =                             0x00c6,      
        MEASURE =                               0x00ca, //Starten der optischen Messung
        /// <summary>
        /// Enum.Parse accepts both this name and GET_SPECTRO_MEASUREMENT_ERROR_STATUS and returns
        /// the same value, so parsing a name and formatting it back can give the other name.
        /// </summary>
        CHECK_SPECTRO_ERROR =                   0x00e1, //Prüft Spektro-Messwerte  
        GET_ANODE_VOLTAGES =                    0x00e9, //Liest den Sollwert und Istwert für LED-1, LED-2, LED-3, LED-4 sowie für Blitz
        /// <summary>
        /// GET_SPECTRUM here is 0x00eb; 0x00F5 belongs to the Macbeth spectrum. In the AM3 set,
        /// 0x00f5 is the spectrum command.
        /// </summary>
        GET_SPECTRUM =                          0x00eb, //Liest vom BYKmac gebrückte spektrale Reflexionswerte in % aus
        /// <summary>
        /// GET_UNCORRECTED_SPECTRUM at 0x01b4 is far from GET_SPECTRUM at 0x00eb and sits next to
        /// GET_INTEMISSION at 0x01b3.
        /// </summary>
        GET_UNCORRECTED_SPECTRUM =              0x01b4, //Liest vom BYKmac die uncorrigierten spektralen Reflexionswerte in % aus
        GET_MACBETH_SPECTRUM =                  0x00F5, //Liest vom BYKmac die Reflexionswerte des letzten Macbethmessung aus
        GET_COLOR_CALIBRATION_DATE =            0x00f7, //Liest Datum der letzten Optikkalibrierung aus
        /// <summary>
        /// CAMERA_WHITE_CALIBRATION at 0x006c lies among the camera codes, while the two optics
        /// calibrations below take the adjacent codes 0x00e3 for black and 0x00e4 for white, with
        /// white declared first.
        /// </summary>
        CAMERA_WHITE_CALIBRATION =              0x006c, //Kamera Weißkalibrierung
        COLOR_WHITE_CALIBRATION =               0x00e4, //Optische Kalibrierung auf Weißkalibrierstandard
        COLOR_BLACK_CALIBRATION =               0x00e3, //Optische Kalibrierung auf Lichtfalle
        GET_VOLTAGES =                          0x00d6, //LED-Betriebsspannung auslesen
        /// <summary>
        /// This duplicates the value of CHECK_SPECTRO_ERROR, so Enum.ToString and switch statements
        /// cannot tell the two apart.
        /// </summary>
        GET_SPECTRO_MEASUREMENT_ERROR_STATUS =  0x00e1, //Spektro message Fehlerstatus
        /// <summary>
        /// GET_CYAN_LAB at 0x003d is far below the other cyan commands, which use 0x00fa to 0x0103
        /// and 0x0117 to 0x0118.
        /// </summary>
        GET_CYAN_LAB =                          0x003d, //Cyan Lab Werte
        GET_COLOR_LAB =                         0x00ea, //Liest den zuletzt ermittelten Lab-Messwert (D65/10°) aus
        MACBETH_MODE =                          0x00f3, //MacbethMode
        GET_INTEMISSION =                       0x01b3, //In Emission-Messdaten des BYKmac auslesen (uncorrigiert)
        MEASURE_CYAN_TILE =                     0x00fa, //Die optische Einheit wird auf den Cyanstandard kalibriert.
        GET_AMBIENT_LIGHT_LIMIT =               0x00fb, //Limit für die Umgebungshelligkeit auslesen
        GET_LASTCYANCHECK_DATE =                0x00fc, //Zeitpunkt der letzten Cyankalibrierung auslesen        
        COLOR_STATE =                           0x00fe, //Gibt bei der Messung aktuellen Meßzustand aus
        /// <summary>
        /// DAYSCYANCHECK is also named CYAN_CHECK_INTERVAL in the alias block.
        /// </summary>
        DAYSCYANCHECK =                         0x0100,
        CHECK_CYAN_TILE =                       0x0103, //kalibrationscheck
        GET_OUTLIER_SETTINGS =                  0x010f, //Ausreisser-Einstellungen auslesen
        /// <summary>
        /// In all four temperature pairs the unit code is one below the surface code: 0x0030 and
        /// 0x0031 here, 0x0027 and 0x0028 for the live reads, then 0x0092 and 0x0093, and 0x0117
        /// and 0x0118. Each live-read code is also 9 below its measure code, for example 0x0027
        /// plus 9 gives 0x0030.
        /// </summary>
        ACTUAL_TEMPERATURE_SURFACE_MEASURE =    0x0031, //In Unit Editor findet kein Aufruf statt
        ACTUAL_TEMPERATURE_SURFACE =            0x0028, //Echttemperatur des Messobjektes auslesen.
        ACTUAL_UNIT_TEMPERATURE_MEASURE =       0x0030, //Echttemperatur der Einheit
        ACTUAL_UNIT_TEMPERATURE =               0x0027, //Einheit Echttemperatur auslesen.
        TEMPERATURE_UNIT_LASTREADING =          0x0092,
        TEMPERATURE_SURFACE_LASTREADING =       0x0093,
        TEMPERATURE_UNIT_LASTCYAN =             0x0117, //Die letzte Temperatur der Einheit auslesen (vor der Cyan-Kalibrierung).
        TEMPERATURE_SURFACE_LASTCYAN =          0x0118, //Die letzte Temperatur des Messobjektes auslesen (vor der Cyan-Kalibrierung).        
        SET_AMBIENT_LIGHT_LIMIT =               0x011a, //Hiermit wird der Limit für die Umgebungshelligkeit eingestellt.        
        SET_EXPOSURE =                          0x013f, //Belichtungszeit                
        FIX_EXPOSURE =                          0x0139,
        /// <summary>
        /// The two operation-mode codes are far apart, 0x019c to set and 0x0266 to read, and 0x0266
        /// is the highest code below 0x1000.
        /// </summary>
        SET_OPERATION_MODE =                    0x019c, //Set measurement mode By default it`s OEM        
        GET_OPERATION_MODE =                    0x0266, //Get measurement mode By default it`s OEM        
        /// <summary>
        /// Codes from 0x1000 to 0x1005 mean job-list operations here, but car and work list
        /// operations in AM3.
        /// </summary>
        CHECK_MANUAL_ACTIVITY =                 0x1000, //Ability to enter program settings and activate shutdown timer
        /// <summary>
        /// The codes from 0x1000 to 0x1005 are contiguous, and GET_WORKLIST_COUNT at 0x1002 is a
        /// different code from GETWORKLISTITEMSCOUNT at 0x1500 in the second range.
        /// </summary>
        GET_WORKLIST_RECORD =                   0x1001, //Obtain one worksheet record by its index
        GET_WORKLIST_COUNT =                    0x1002, //Obtain worksheet records count
        GET_WORKLIST =                          0x1003, //This command relates to worksheet transmission 
        DELETE_JOB_RECORDS =                    0x1004, //Удалить все записи
        DELETE_JOB_RECORD_BYINDEX =             0x1005, //Удалить запись по её номеру
        /// <summary>
        /// SET_WORKLISTNAME and CMDSETJOBLISTNAME share 0x1512, and SET_WORKLISTITEMNAME and
        /// CMDSETJOBLISTRECORD share 0x1513.
        /// </summary>
        SET_WORKLISTNAME =                      0x1512, //Set jobname
        SET_WORKLISTITEMNAME =                  0x1513, //Set jobitemname
        SET_QCAL_CAMERA_APPROVALDATE =          0x009c, //This function writes the date of last successful quality check of camera system
        SET_QCAL_COLOR_FLAGDATE =               0x010a, //This function writes the date of last successful quality check of optics unit. 
        CMDUPLOADWORKLISTITEM =                 0x1501, //Pass jobdata to an datastream        
        CMDSETJOBLISTRECORD =                   0x1513, //This command Set a JobListReocrd 
        CMDSETJOBLISTNAME =                     0x1512, //This command Set a JobListName               
        /// <summary>
        /// The second range starts here at 0x1500 and reaches 0x151e for the clear commands, with
        /// its members declared out of order.
        /// </summary>
        GETWORKLISTITEMSCOUNT =                 0x1500, //Get count of element in job- or car-list        
        /// <summary>
        /// CMDCLEARWORKLIST and CMDCLEARJOBLIST both hold 0x151e, so a switch cannot have a case
        /// for each; the compiler rejects a repeated case value.
        /// </summary>
        CMDCLEARWORKLIST =                      0x151e, //Clear the job list
        CMDCLEARJOBLIST =                       0x151e, //Clear the job list
        CMDCLEARMEASUREMENTS =                  0x150e, //Clear the measurements       
        CMDSENDWORKLISTNAME =                   0x1514, //Transfer jobname to instrument
        // Names the command classes use for codes listed above
        INITMULTIMETRIC_COMMAND =               TEXTURE_CONSTANTS,
        /// <summary>
        /// Each alias takes its value from the member it names at compile time, so changing the
        /// code of the original also changes the alias.
        /// </summary>
        GET_BYKMAC_TEXTURE =                    GET_TEXTURE_VALUES_FENBELIX,
        GET_BYKMAC_OEM_TEXTURE =                GET_TEXTURE_VALUES_OEM,
        INTENSITY_EMISSION =                    GET_INTEMISSION,
        WHITE_CALIBRATION_AVAILABLE =           CALIBRATION_STATUS,
        /// <summary>
        /// LAST_BLACK_CALIBRATION resolves to 0x00f7 and LAST_WHITE_CALIBRATION to 0x0076, the date
        /// reads of the optics and the camera, not the calibration commands 0x00e3 and 0x006c.
        /// </summary>
        LAST_BLACK_CALIBRATION =                GET_COLOR_CALIBRATION_DATE,
        LAST_WHITE_CALIBRATION =                GET_CAMERA_CALIBRATION_DATE,
        LAST_CYAN_CHECK =                       GET_LASTCYANCHECK_DATE,
        CYAN_CHECK_INTERVAL =                   DAYSCYANCHECK,
        MEAN_TEMP_AFTER_LAST_CYAN_CHECK =       TEMPERATURE_UNIT_LASTCYAN,
        MEAN_SURFACE_TEMP_AFTER_LAST_CYAN_CHECK = TEMPERATURE_SURFACE_LASTCYAN,
        /// <summary>
        /// READ_CAMERA_TIME is 0x00a2, the exposure read, and GET_SYSTEM_SETTING is 0x006d, the
        /// camera-flags read.
        /// </summary>
        READ_CAMERA_TIME =                      GET_CAMERA_EXP,
        GET_SYSTEM_SETTING =                    GET_CAMERA_FLAGS,
        IS_POWERLED_BOARD_PRESENT =             POWER_LED,
        SET_USER =                              UNIT_FLAGS,
    }
}
