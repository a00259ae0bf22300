/*
 * Builds the request that deletes one worklist record chosen by index. The index travels as two
 * bytes, low byte first, after a fixed two-byte header.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.BYKmac {
    public sealed class DeleteWorkListRecordsByIndexCommand : SimpleCommand
    {
        private readonly int _index;

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.DeleteWorklistRecordByIndex; }
        }

        public override string CommandDescription
        {
            get { return "This command will delete a specific worklist record by its index."; }
        }

        public DeleteWorkListRecordsByIndexCommand(BYKConnection instrument, int index) : base(instrument, 50)
        {
            _index = index;
        }

        protected override byte[] GetCommandObject()
        {
            // Index 300 gives 300 % 256 = 44 and 300 / 256 = 1, so the bytes are 15, 21, 44, 1. A
            // negative index, or one of 65536 or more, makes Convert.ToByte throw
            // OverflowException.
            return new byte[] { 15, 21, Convert.ToByte(_index % 256), Convert.ToByte(_index / 256) };
        }
    }
}
