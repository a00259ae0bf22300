using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Contains TriGloss status and measured values.
    /// </summary>
    public class BYKTriGlossValues
    {
        /// <summary>
        /// Parses one tab-separated device reply. targetGloss set to true fills only the gloss
        /// fields, false fills only the thickness fields, and null fills both. Any field missing
        /// from a short reply is left null.
        /// </summary>
        internal BYKTriGlossValues(string commandResult, bool? targetGloss = null)
        {
            //[QVALTyp/LivalgTyp]{TAB}DicheModus{TAB}EmptyWert{TAB}Gl_20{TAB}Gl_60{TAB}Gl_85{TAB}Si{TAB}sGl_20{TAB}sGl_60{TAB}sGl_85{TAB}coGl_20{TAB}coGl_60{TAB}coGl_85{TAB}sSi
            var splitData = commandResult.Split('\t');

            // EmptyValue is read whatever targetGloss is set to.
            if (splitData.Length > 2)
            {
                EmptyValue = splitData[2];
            }
            if (targetGloss == null || targetGloss == true)
            {
                GlossGeometry geometry;
                // The geometry is set only when field 0 parses as a GlossGeometry name or number;
                // otherwise it stays null.
                if (splitData.Length > 0 && Enum.TryParse(splitData[0], out geometry))
                {
                    GlossGeometry = geometry;
                }
                if (splitData.Length > 3)
                {
                    // Parsed with the invariant culture so that a decimal point is read the same
                    // way under any system locale. Text that is not a number throws a
                    // FormatException out of the constructor.
                    Gloss20 = Convert.ToDouble(splitData[3], CultureInfo.InvariantCulture);
                }
                if (splitData.Length > 4)
                {
                    Gloss60 = Convert.ToDouble(splitData[4], CultureInfo.InvariantCulture);
                }
                if (splitData.Length > 5)
                {
                    Gloss85 = Convert.ToDouble(splitData[5], CultureInfo.InvariantCulture);
                }
                // Field 6 is skipped in this block because it holds thickness, which is parsed in
                // the thickness block below.
                if (splitData.Length > 7)
                {
                    Gloss20StatusValue = splitData[7];
                    BYKTriGlossStatusFlag flag1;
                    // A status text that does not parse is stored as Unknown, while the raw text
                    // is kept in Gloss20StatusValue.
                    Gloss20StatusFlag = Enum.TryParse(splitData[7], out flag1) ? flag1 : BYKTriGlossStatusFlag.Unknown;
                }
                if (splitData.Length > 8)
                {
                    Gloss60StatusValue = splitData[8];
                    BYKTriGlossStatusFlag flag2;
                    Gloss60StatusFlag = Enum.TryParse(splitData[8], out flag2) ? flag2 : BYKTriGlossStatusFlag.Unknown;
                }
                if (splitData.Length > 9)
                {
                    Gloss85StatusValue = splitData[9];
                    BYKTriGlossStatusFlag flag3;
                    Gloss85StatusFlag = Enum.TryParse(splitData[9], out flag3) ? flag3 : BYKTriGlossStatusFlag.Unknown;
                }
                // Fields 10 to 12 hold the calibration status for each geometry, and each is
                // parsed the same way as the measurement statuses.
                if (splitData.Length > 10)
                {
                    Gloss20CalibrationValue = splitData[10];
                    BYKTriGlossStatusFlag flag4;
                    Gloss20CalibrationFlag = Enum.TryParse(splitData[10], out flag4) ? flag4 : BYKTriGlossStatusFlag.Unknown;
                }
                if (splitData.Length > 11)
                {
                    Gloss60CalibrationValue = splitData[11];
                    BYKTriGlossStatusFlag flag5;
                    Gloss60CalibrationFlag = Enum.TryParse(splitData[11], out flag5) ? flag5 : BYKTriGlossStatusFlag.Unknown;
                }
                if (splitData.Length > 12)
                {
                    Gloss85CalibrationValue = splitData[12];
                    BYKTriGlossStatusFlag flag6;
                    Gloss85CalibrationFlag = Enum.TryParse(splitData[12], out flag6) ? flag6 : BYKTriGlossStatusFlag.Unknown;
                }
            }

            // Thickness reads fields 1, 6 and 13. For example, a reply of 14 fields parsed with
            // false sets ThicknessMode, Thickness and ThicknessStatus, and every gloss property
            // stays null.
            if (targetGloss == null || !targetGloss.Value)
            {
                ThicknessMode thickness;
                if (splitData.Length > 1 && Enum.TryParse(splitData[1], out thickness))
                {
                    ThicknessMode = thickness;
                }
                if (splitData.Length > 6)
                {
                    // A non-numeric thickness field throws, as the gloss fields do, and no partial
                    // result is returned.
                    Thickness = Convert.ToDouble(splitData[6], CultureInfo.InvariantCulture);
                }
                if (splitData.Length > 13)
                {
                    ThicknessStatusValue = splitData[13];
                    BYKTriGlossStatusFlag flag1;
                    // Status text that does not parse becomes Unknown, and the original text
                    // remains in ThicknessStatusValue.
                    ThicknessStatusFlag = Enum.TryParse(splitData[13], out flag1) ? flag1 : BYKTriGlossStatusFlag.Unknown;
                }
            }
        }
        
        public GlossGeometry? GlossGeometry { get; internal set; }

        public ThicknessMode? ThicknessMode { get; internal set; }

        public string EmptyValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss20 measured value.
        /// </summary>
        public double? Gloss20 { get; internal set; }

		/// <summary>
		/// Gets the Gloss60 measured value.
		/// </summary>
		public double? Gloss60 { get; internal set; }

		/// <summary>
		/// Gets the Gloss85 measured value.
		/// </summary>
        public double? Gloss85 { get; internal set; }

		/// <summary>
		/// Gets the thickness measured value.
		/// </summary>
        public double? Thickness { get; internal set; }

        /// <summary>
        /// Gets the Gloss20 measurement status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss20StatusFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss20 measurement status value.
        /// </summary>
        public string Gloss20StatusValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss60 measurement status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss60StatusFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss60 measurement status value.
        /// </summary>
        public string Gloss60StatusValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss85 measurement status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss85StatusFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss85 measurement status value.
        /// </summary>
        public string Gloss85StatusValue { get; internal set; }
        
        /// <summary>
        /// Gets the Gloss20 calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss20CalibrationFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss20 calibration value.
        /// </summary>
        public string Gloss20CalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss60 calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss60CalibrationFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss60 calibration value.
        /// </summary>
        public string Gloss60CalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss85 calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss85CalibrationFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss85 calibration value.
        /// </summary>
        public string Gloss85CalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the thickness measurement status.
        /// </summary>
        public BYKTriGlossStatusFlag? ThicknessStatusFlag { get; internal set; }

        /// <summary>
        /// Gets the thickness measurement status value.
        /// </summary>
        public string ThicknessStatusValue { get; internal set; }
    }
}
