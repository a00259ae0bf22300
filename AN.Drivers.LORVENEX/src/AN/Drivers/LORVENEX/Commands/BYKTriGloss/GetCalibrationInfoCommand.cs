/*
 * Collects calibration details by chaining two requests, keyed 1 and 2, and merging both replies
 * into one BYKTriGlossCalibrationInfo. GetCommandObjects yields the keyed command bytes, and
 * SetResult receives each reply together with its key. Key 1 fills the gloss 20, 60 and 85
 * calibration values and flags, plus the thickness ones for catalog number 4564. Key 2 fills the
 * last calibration date. The first SetResult call creates Result, and both keys write into that
 * same instance.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;
    using System.Collections.Generic;

    using Base;

    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;
    using AN.Drivers.LORVENEX.Info;

    /// <summary>
    /// Retrieves calibration information from the instrument.
    /// </summary>
    public class GetCalibrationInfoCommand : ChainedCommand<int>, ICommandWithResult<BYKTriGlossCalibrationInfo>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GetCalibrationInfoCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public GetCalibrationInfoCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (3)

        public override string CommandDescription
        {
            get
            {
                return "Retrieves calibration related information from the device.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.GetCalibrationDetails;
            }
        }

        public BYKTriGlossCalibrationInfo Result
        {
            get;
            private set;
        }
        #endregion Properties

        #region Methods (2)

        // Protected Methods (2) 

        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            // These keys must match the cases in SetResult's switch, which has no default, so a
            // key added here without a matching case is ignored there.
            yield return new CommandObject<int>(1, new byte[] { 57, 0 });
            yield return new CommandObject<int>(2, new byte[] { 7, 0 });
        }

        /// <summary>
        /// Command 57 returns the tab separated gloss 20, 60 and 85 calibration fields,
        /// followed by the ferrous and non-ferrous thickness calibration fields for catalog number 4564.
        /// <br />
        /// Command 7 returns the date of the last calibration in its second field.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException"></exception>
        protected override void SetResult(int key, string commandResult)
        {
            // Result is only created when null, so a later SetResult call on this instance updates
            // the existing object rather than replacing it.
            if (Result == null)
            {
                Result = new BYKTriGlossCalibrationInfo();
            }

            try
            {
                try
                {
                    switch (key)
                    {
                        case 1:
                            {
                                // There is no null check on this path. A null reply throws
                                // NullReferenceException, and fewer than three fields (five for
                                // catalog 4564) throws IndexOutOfRangeException. Both are wrapped
                                // below.
                                var s = commandResult.Split('\t');

                                Result.Gloss20CalibrationValue = s[0];
                                BYKTriGlossStatusFlag statusFlag;
                                // Enum.TryParse accepts member names (case-sensitive) and any
                                // integer text, so the fallback (BYKTriGlossStatusFlag)99 applies
                                // only when a field is neither. For example, "abc" gives 99, while
                                // "7" gives (BYKTriGlossStatusFlag)7 whether or not 7 is defined.
                                // The raw text is kept in the matching Value property either way.
                                Result.Gloss20CalibrationFlag = Enum.TryParse(s[0], out statusFlag) ? statusFlag : (BYKTriGlossStatusFlag)99;

                                Result.Gloss60CalibrationValue = s[1];
                                Result.Gloss60CalibrationFlag = Enum.TryParse(s[1], out statusFlag) ? statusFlag : (BYKTriGlossStatusFlag)99;

                                Result.Gloss85CalibrationValue = s[2];
                                Result.Gloss85CalibrationFlag = Enum.TryParse(s[2], out statusFlag) ? statusFlag : (BYKTriGlossStatusFlag)99;

                                // For any other catalog number the thickness value and flag
                                // properties are not assigned and keep the values
                                // BYKTriGlossCalibrationInfo gives them.
                                if (InstrumentConnection.CatalogNumber == 4564)
                                {
                                    Result.ThicknessFeroCalibrationValue = s[3];
                                    Result.ThicknessFeroCalibrationFlag = Enum.TryParse(s[3], out statusFlag) ? statusFlag : (BYKTriGlossStatusFlag)99;

                                    Result.ThicknessNonFeroCalibrationValue = s[4];
                                    Result.ThicknessNonFeroCalibrationFlag = Enum.TryParse(s[4], out statusFlag) ? statusFlag : (BYKTriGlossStatusFlag)99;
                                }
                            }
                            break;

                        case 2:
                            // This catch discards every failure. A null reply, a reply without a
                            // second field, or text DateTime.TryParse rejects all leave
                            // LastCalibration unchanged and raise nothing.
                            try
                            {
                                var sp = commandResult.Split('\t');
                                DateTime dt;
                                // DateTime.TryParse uses the current culture, so the same date
                                // text can parse differently on differently configured machines.
                                if (DateTime.TryParse(sp[1], out dt))
                                {
                                    Result.LastCalibration = dt;
                                }
                            }
                            catch { }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
                }
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods
    }
}
