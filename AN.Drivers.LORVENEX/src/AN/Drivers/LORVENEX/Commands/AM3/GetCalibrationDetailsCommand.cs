/*
 * Gathers calibration state from the device by sending six formatted requests in sequence and
 * folding every reply into one AM3CalibrationInfo. GetCommandObjects gives each request an integer
 * key, and SetResult receives that key with the reply text, so the switch cases must stay in step
 * with the keys yielded. A date reply that cannot be converted is only traced. Any other parse
 * failure is rethrown as BYKCommandResultException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetCalibrationDetailsCommand : ChainedCommand<int>, ICommandWithResult<AM3CalibrationInfo>
    {
        public override string CommandDescription
        { get { return "Retrieves calibration related information from the device."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetCalibrationDetails; } }

        public GetCalibrationDetailsCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        /// Keys 1 to 6 are the only ones SetResult handles. A new request needs both a new key and
        /// a matching case; without the case, its reply only triggers the status recomputation.
        /// </summary>
        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            yield return new CommandObject<int>(1, new byte[] { 0x03, 0x00 }); //0300
            yield return new CommandObject<int>(2, new byte[] { 0xF7, 0x00 }); //QCAL Date
            yield return new CommandObject<int>(3, new byte[] { 0xFC, 0x00 }); //CyanLast
            yield return new CommandObject<int>(4, new byte[] { 0x03, 0x01 }); //0301
            yield return new CommandObject<int>(5, new byte[] { 0x00, 0x01 }); //0001
            yield return new CommandObject<int>(6, new byte[] { 0xF9, 0x00 }); //F900
        }

        protected override void SetResult(int key, string commandResult)
        {
            // The result is created lazily on the first reply, so every later reply of the chain
            // fills the same object.
            if (this.Result == null)
                this.Result = new AM3CalibrationInfo();
            try
            {
                switch (key)
                {
                    case 1:
                        // The reply holds tab-separated flags, and only the first two are read.
                        // Any value other than exactly "0" counts as set, so "1\t0" gives black
                        // calibrated and white not. Fewer than two fields raise an index error
                        // that the outer catch wraps.
                        var indicators = commandResult.Split(new[] { '\t' });
                        this.Result.BlackCalibrated = !indicators[0].Equals("0");
                        this.Result.WhiteCalibrated = !indicators[1].Equals("0");
                        break;
                    case 2:
                        // A failed date conversion is logged and swallowed, leaving the date as it
                        // was, so a device with a bad clock still yields the remaining calibration
                        // fields.
                        try
                        {
                            this.Result.LastCalibrationDate = NativeWrapper.ConvertToDate(commandResult);
                        }
                        catch
                        {
                            Trace.WriteLine("Error during conversion of DateTime, make sure the DateTime is set correctly on the device and re-calibrate.");
                        }
                        break;
                    case 3:
                        try
                        {
                            this.Result.LastCyanCheckDate = NativeWrapper.ConvertToDate(commandResult);
                        }
                        catch
                        {
                            Trace.WriteLine("Error during conversion of DateTime, make sure the DateTime is set correctly on the device and re-calibrate.");
                        }
                        break;
                    case 4:
                        this.Result.CyanCheckStatus = !commandResult.Equals("0");
                        break;
                    case 5:
                        this.Result.CyanCheckInterval = Convert.ToInt32(commandResult);
                        break;
                    case 6:
                        this.Result.CalibrationInterval = Convert.ToInt32(commandResult);
                        break;
                }
                // This is recomputed after every reply, so the combined status reflects whatever
                // the three flags hold at that moment. It is complete only once keys 1 and 4 have
                // both been processed.
                this.Result.CalibrationStatus = this.Result.BlackCalibrated && this.Result.WhiteCalibrated && this.Result.CyanCheckStatus;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #region Implementation of ICommandWithResult<out AM3CalibrationInfo>

        public AM3CalibrationInfo Result { get; private set; }

        #endregion


    }
}
