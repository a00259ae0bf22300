/*
 * Builds a BYKmacQcalFlags object from two instrument requests handled through
 * ChainedCommand<int>. GetCommandObjects yields each request tagged with an integer key. SetResult
 * receives a reply together with that key and fills the matching approval date: key 1 the spectro
 * date, key 2 the camera date. Both replies write into the same Result object, which is created on
 * first use.
 */
using System;
using System.Collections.Generic;

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetQcalFlagsCommand : ChainedCommand<int>, ICommandWithResult<BYKmacQcalFlags>
    {
        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves the QCal flags object from the device."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetQcalFlags; } }

        public BYKmacQcalFlags Result { get; private set; }

        #endregion ICommand Members

        public GetQcalFlagsCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        #region Base Method Implementation

        /// <summary>
        /// Being an iterator, this method produces the requests lazily and in yield order, key 1
        /// before key 2.
        /// </summary>
        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            // keep the order of calls
            yield return new CommandObject<int>(1, new byte[] { 9, 1 });
            yield return new CommandObject<int>(2, new byte[] { 155, 0 });
        }

        protected override void SetResult(int key, string commandResult)
        {
            // Lazy creation lets both replies land on one object; running the same instance again
            // keeps filling the existing object instead of starting a fresh one.
            if (this.Result == null) this.Result = new BYKmacQcalFlags();

            try
            {
                // A key other than 1 or 2 falls through without touching Result.
                switch (key)
                {
                    case 1:
                        this.Result.SpectroApprovalDate = NativeWrapper.ConvertToDate(commandResult);
                        break;

                    case 2:
                        this.Result.CameraApprovalDate = NativeWrapper.ConvertToDate(commandResult);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #endregion Base Method Implementation
    }
}
