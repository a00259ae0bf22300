/*
 * Updates the main firmware: the start request names the image "main", and FirmwareDfuCommand does
 * the transfer.
 */
using System.Collections.Generic;

namespace AN.Drivers.Variable.Commands
{
    internal class UpdateMainFirmwareDfuCommand : FirmwareDfuCommand
    {
        protected override string ImageName => "main";

        public override string CommandDescription => "Command to update the main firmware";

        public UpdateMainFirmwareDfuCommand(IVariableConnection connection, IList<byte> image) : base(connection, image)
        {
        }
    }
}
