/*
 * Requests the instrument's firmware and hardware version numbers and parses the five
 * tab-separated fields of the reply into an AM3VersionInfo.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetVersionInfoCommand : SingleCommand, ICommandWithResult<AM3VersionInfo>
    {
        public override string CommandDescription
        { get { return "Retrieves version information of the instrument."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetVersionInfo; } }

        /// <summary>
        /// Creates a new GetVersionInfoCommand instance.
        /// </summary>
        /// <param name="instrument">The connection instance.</param>
        public GetVersionInfoCommand(BYKConnection instrument) : base(instrument, 50)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x01, 0x00 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Fields are read in the order firmware major, minor and build, then hardware
                // major and minor. Any beyond the fifth are ignored, and fewer than five cause an
                // index error that is wrapped below.
                var values = commandResult.Split(new[] {'\t'});
                var index = 0;
                // Quotes are removed and whitespace trimmed before conversion, so a field such as
                // "\" 7 \"" reads as 7.
                var fwMajor = Convert.ToInt32(values[index++].Replace("\"", "").Trim());
                var fwMinor = Convert.ToInt32(values[index++].Replace("\"", "").Trim());
                var fwBuild = Convert.ToInt32(values[index++].Replace("\"", "").Trim());
                var hwMajor = Convert.ToInt32(values[index++].Replace("\"", "").Trim());
                var hwMinor = Convert.ToInt32(values[index].Replace("\"", "").Trim());
                // The constructor takes the build number first, so its argument order differs from
                // the reply order.
                Result = new AM3VersionInfo(fwBuild, hwMajor, hwMinor, fwMajor, fwMinor);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #region Implementation of ICommandWithResult<out AM3VersionInfo>

        public AM3VersionInfo Result { get; private set; }

        #endregion
    }
}
