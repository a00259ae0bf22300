/*
 * Updates the secondary firmware: the start request names the image "secondary", and
 * FirmwareDfuCommand does the transfer.
 */
using System.Collections.Generic;

namespace AN.Drivers.Variable.Commands
{
    internal class UpdateSecondaryFirmwareDfuCommand : FirmwareDfuCommand
    {
        protected override string ImageName => "secondary";

        public override string CommandDescription => "Command to update the secondary firmware";

        public UpdateSecondaryFirmwareDfuCommand(IVariableConnection connection, IList<byte> image) : base(connection, image)
        {
        }
    }
}
