/*
 * Turns the instrument's identification reply into a LORVENEXInstrument. GetCommandObject supplies
 * the bytes to send. SetResult parses the tab-separated reply and fills the Result property
 * declared by GetInstrumentInfoCommand<T>, from which this class also takes its description and
 * DriverCommand.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKShared
{
    using System;

    using Common;

    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;
    using AN.Drivers.LORVENEX.Info;

    /// <summary>
    /// Retrieve information about the instrument.
    /// </summary>
    public sealed class GetInstrumentInfoCommand : GetInstrumentInfoCommand<LORVENEXInstrument>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GetInstrumentInfoCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public GetInstrumentInfoCommand(BYKConnection instrument)
            : base(instrument)
        {
        }

        #endregion Constructors

        #region Methods (2)

        // Protected Methods (2) 

        protected override byte[] GetCommandObject()
        {
            return new byte[2];
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // A null reply leaves Result unset instead of throwing.
                if (commandResult == null)
                {
                    return;
                }

                var parts = commandResult.Split('\t');

                // idx is pre-incremented, so fields 0 to 10 are read in reply order: factory,
                // catalog number, serial number, major and minor version, edition, version, build
                // date, firmware, firmware version and compilation date. Each field has its quotes
                // removed and is trimmed. For example, F\t4564\t1234\t1\t2\t… gives catalogNumber
                // "4564", serialNumber 1234, majorVersion 1 and minorVersion 2. Fewer than 11
                // fields throws IndexOutOfRangeException, and extra fields are ignored.
                var idx = 0;
                var factory = Convert.ToString(parts[idx]).Replace("\"", "").Trim();
                var catalogNumber = Convert.ToString(parts[++idx].Replace("\"", "").Trim());
                // A non-numeric serial throws FormatException, and version fields above 255 throw
                // OverflowException from Convert.ToByte.
                var serialNumber = Convert.ToInt32(parts[++idx].Replace("\"", "").Trim());
                var majorVersion = Convert.ToByte(parts[++idx].Replace("\"", "").Trim());
                var minorVersion = Convert.ToByte(parts[++idx].Replace("\"", "").Trim());
                var edition = Convert.ToString(parts[++idx].Replace("\"", "").Trim());
                var version = Convert.ToString(parts[++idx].Replace("\"", "").Trim());
                var buildDate = Convert.ToString(parts[++idx].Replace("\"", "").Trim());
                // The integer is cast to ActiveFirmware without checking that it names a defined
                // member.
                var firmware = (ActiveFirmware)Convert.ToInt32(parts[++idx].Replace("\"", "").Trim());
                var firmwareVersion = Convert.ToString(parts[++idx].Replace("\"", "").Trim());
                var compilationDate = Convert.ToString(parts[++idx].Replace("\"", "").Trim());
                // The constructor's argument order differs from the reply order: factory,
                // majorVersion and minorVersion come last.
                Result = new LORVENEXInstrument(serialNumber, catalogNumber, edition, version, buildDate, firmware, firmwareVersion, compilationDate, factory, majorVersion, minorVersion);
            }
            catch (Exception ex)
            {
                // Any parse failure is rethrown with the raw reply in the message and the original
                // exception as inner exception.
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods
    }
}
