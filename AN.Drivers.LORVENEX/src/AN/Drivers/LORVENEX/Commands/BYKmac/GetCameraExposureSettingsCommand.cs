#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will received the current camera exposure settings for all camera geometries.
    /// </summary>
    public sealed class GetCameraExposureSettingsCommand : SingleCommand, ICommandWithResult<Dictionary<CameraGeometry, int>>
    {
        #region Properties

        /// <summary>
        /// The result of the command that was executed.
        /// </summary>
        public Dictionary<CameraGeometry, int> Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetCameraExposureSettings; } }

        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Retrieves the camere exposure settings for all camera geometries."; } }
        
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetCameraExposureSettingsCommand(AN.Drivers.LORVENEX.BYKConnection instrument)
            : base(instrument, 50) { }
        
        #endregion

        #region Protected methods

        /// <summary>
        /// This method build the command that will be executed and returns the byte[] command object. This method is called by the Execute method.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetCommandObject()
        {
            // This reply is read as exposure times, one per camera geometry.
            return new byte[] {(byte) InstrumentCommands.READ_CAMERA_TIME, 0};
        }

        /// <summary>
        /// Performs transformation of the command result into the approperiate result object and sets it as the command result.
        /// </summary>
        /// <param name="commandResult">Raw command result.</param>
        protected override void SetResult(string commandResult)
        {
            try
            {
                // Exactly four values are read, in the order 15, 45, 75, then diffuse. Extra
                // fields are ignored, and fewer than four throw.
                int[] times = new int[4];
                string[] splittedResult = commandResult.Split('\t');
                for (int i = 0; i < times.Length; i++)
                {
                    times[i] = Convert.ToInt32(splittedResult[i], CultureInfo.InvariantCulture);
                }
                // The dictionary is built only after all four values parse, so a failed parse
                // leaves any previous Result in place.
                Result = new Dictionary<CameraGeometry, int>();
                Result.Add(CameraGeometry.A15, times[0]);
                Result.Add(CameraGeometry.A45, times[1]);
                Result.Add(CameraGeometry.A75, times[2]);
                Result.Add(CameraGeometry.Diff, times[3]);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #endregion
    }
}
