using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     Gets version information of the instrument.
    /// </summary>
    public sealed class GetVersionInfoCommand : SingleCommand, ICommandWithResult<LORVENEXVersionInfo>
    {
        /// <summary>
        ///     Gets the version info.
        /// </summary>
        /// <value>
        ///     The version info.
        /// </value>
        public LORVENEXVersionInfo Result { get; private set; }

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Retrieves version information of the instrument.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetVersionInfo;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetVersionInfoCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public GetVersionInfoCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        ///     Gets the command object
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[] { 1, 0 };
        }

        /// <summary>
        ///     Sets the Version info result.
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException">
        ///     Error while parsing command result into object: " + commandResult
        /// </exception>
        protected override void SetResult(string commandResult)
        {
            try
            {
                // The reply is tab separated; fields from index 2 on hold five version numbers in
                // a fixed order.
                var results = commandResult.Split('\t');

                // The first two fields are skipped. The reply therefore needs at least seven
                // fields, indexes 0 to 6, or indexing throws.
                var startnew = 2;
                // Quotes and surrounding whitespace are stripped before parsing, so a field like
                // "\" 12 \"" reads as 12.
                var microcontrollerVersion = Convert.ToInt32(results[startnew].Replace("\"", "").Trim());
                var actcacVersion = Convert.ToInt32(results[++startnew].Replace("\"", "").Trim());
                var dspVersion = Convert.ToInt32(results[++startnew].Replace("\"", "").Trim());
                var ledprogVersion = Convert.ToInt32(results[++startnew].Replace("\"", "").Trim());
                var gonioledprogVersion = Convert.ToInt32(results[++startnew].Replace("\"", "").Trim());
                Result = new LORVENEXVersionInfo(microcontrollerVersion, actcacVersion, dspVersion, ledprogVersion,
                    gonioledprogVersion);
            }
            catch (Exception ex)
            {
                // A missing field or a non-numeric value ends up here and is reported with the raw
                // reply text, which helps diagnose the reply format.
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
