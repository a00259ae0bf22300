/*
 * Queries the operation mode of the instrument with a fixed two-byte request and maps the first
 * tab-separated field of the reply to an OperationMode value. Unexpected text yields Unknown
 * rather than an error.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetOperationModeCommand : SingleCommand, ICommandWithResult<OperationMode>
    {
        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves the operation mode of the instrument (OEM or AM6i)."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetOperationMode; } }

        public OperationMode Result { get; private set; }

        #endregion ICommand Members

        public GetOperationModeCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 102, 2 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                var vals = commandResult.Split('\t');
                // Only the first field is looked at, trimmed of whitespace. "0" maps to OEM, "1"
                // and "65535" both map to AM6i, and anything else maps to Unknown. That includes
                // an empty reply, since Split returns a single empty field. A null reply throws
                // inside the try and is wrapped.
                switch (vals[0].Trim())
                {
                    case "0":
                        this.Result = OperationMode.OEM;
                        break;
                    case "1":
                    case "65535":
                        this.Result = OperationMode.AM6i;
                        break;
                    default:
                        this.Result = OperationMode.Unknown;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
