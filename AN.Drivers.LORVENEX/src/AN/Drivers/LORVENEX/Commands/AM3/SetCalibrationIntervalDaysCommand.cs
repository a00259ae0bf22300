/*
 * A ChainedCommand that sends two one-byte settings in turn, the calibration interval and then the
 * cyan-check interval, each as an opcode byte plus a value byte, and reports success through
 * Result once the reply to the second arrives.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using Base;
    using Enums;
    using System;
    using System.Collections.Generic;
    #endregion

    internal sealed class SetCalibrationIntervalDaysCommand : ChainedCommand<int>, ICommandWithResult<bool>
    {
        #region Fields
        private readonly int _intervalCalibration;
        private readonly int _intervalCyanCheck;
        #endregion

        /// <summary>
        /// Values are stored unchecked here; each must lie in 0–255 to fit one byte.
        /// </summary>
        public SetCalibrationIntervalDaysCommand(BYKConnection instrument, int intervalCalibration, int intervalCyanCheck)
            : base(instrument, 50)
        {
            _intervalCalibration = intervalCalibration;
            _intervalCyanCheck = intervalCyanCheck;
        }
        #region Properties

        public override string CommandDescription
        {
            get { return ""; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.SetCalibrationInterval; }
        }
        #endregion

        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            // Because this is an iterator, Convert.ToByte runs only when the base enumerates the
            // objects, so a value outside 0–255 throws OverflowException at that point rather than
            // in the constructor; keys 1 and 2 tie each reply to its request in SetResult.
            yield return new CommandObject<int>(1, new byte[] { 0xF8, Convert.ToByte(_intervalCalibration) });
            yield return new CommandObject<int>(2, new byte[] { 0xFD, Convert.ToByte(_intervalCyanCheck) });
        }

        protected override void SetResult(int key, string commandResult)
        {
            // the reply's value is not needed: both intervals are taken once the second reply is in
            Result = key == 2;
        }

        #region ICommandResult Members
        public bool Result { get; private set; }
        #endregion

    }
}
