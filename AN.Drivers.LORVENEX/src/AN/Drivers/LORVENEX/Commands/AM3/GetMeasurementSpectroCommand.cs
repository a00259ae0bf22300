/*
 * Reads the reflectance curves of the last measurement through a hand-driven native call, retrying
 * the request until the device returns data. The tab-separated reply is split into three 31-value
 * curves for the 25, 45 and 110 geometries and scaled down by 100. Unless correction was disabled
 * at construction, the curves pass through BernsAndPeterson.CorrectToBYKmac before becoming
 * Result. BYKConnectionException passes through unchanged, and any other exception is wrapped in
 * BYKCommandExecutionException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetMeasurementSpectroCommand : CustomExecutionCommand, ICommandWithResult<Dictionary<GeometryCode, double[]>>
    {
        /// <summary>
        /// Set once in the constructor. When true, the scaled curves become the result with no
        /// correction step.
        /// </summary>
        private readonly bool _disableCorrection;

        public override string CommandDescription
        { get { return "Retrieves the reflection curves for each geometry."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetMeasurementSpectro; } }

        /// <summary>
        /// Creates a new GetMeasurementSpectroCommand instance.
        /// </summary>
        /// <param name="instrument">The connection instance.</param>
        public GetMeasurementSpectroCommand(BYKConnection instrument, bool disableCorrection = false)
            : base(instrument, 50)
        {
            _disableCorrection = disableCorrection;
        }

        public override void Execute()
        {
            var MaxRetryCount = 50;
            var handle = 0;
            // Start time in ticks, used only for the duration trace in the finally block.
            var sw = DateTime.Now.Ticks;
            try
            {
                Open(ref handle);
                //Get spectrodata
                var outputLen = 0;
                uint retVal;
                var cmdObject = new byte[] { 0xF5, 0x00 };
                // The capacity must match the buffer size passed to the native call.
                var data = new StringBuilder(NativeWrapper.USB_MAXRES);
                var Retry = 0;
                unsafe
                {
                    // fixed pins the request array, so the native call receives a stable pointer
                    // for the whole retry loop.
                    fixed (byte* cmd = cmdObject)
                    {
                        // The loop makes up to 50 attempts. A call counts as successful only when
                        // it returns 0 and reports some output; otherwise the same buffer is
                        // reused on the next attempt.
                        do
                        {
                            Retry++;
                            retVal = NativeMethods.BYKCom_FmtCommand(handle, cmd, cmdObject.Length, data, NativeWrapper.USB_MAXRES, ref outputLen);
                            if (retVal == 0 && outputLen > 0)
                            {
                                break;
                            }
                        }
                        while (Retry < MaxRetryCount);
                    }
                }
                // This checks the outcome of the last attempt, so running out of retries ends
                // here. It throws BYKmacInstrumentException, which then goes through the catch
                // blocks below.
                if (!NativeWrapper.ValidateCmdOutput(retVal, outputLen))
                {
                    throw new BYKmacInstrumentException("Error during measurement: " + NativeWrapper.GetDllErrorDescription(retVal, outputLen));
                }
                var response = data.ToString();

                this.SetResult(response);
                return;
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // Runs on success and failure alike, so the handle is passed to Close even when
                // Open itself threw.
                this.Close(handle);
                Trace.WriteLine($"Command execution took: {new TimeSpan((DateTime.Now.Ticks - sw)).TotalSeconds} seconds");
            }
        }

        internal void SetResult(string commandResult)
        {
            try
            {
                // The reply must carry at least 93 tab-separated values. Values 0-30, 31-61 and
                // 62-92 form the three curves, and any beyond those are ignored. Each value is
                // parsed with the invariant culture and divided by 100, so "4523" becomes 45.23.
                var values = commandResult.Split(new[] { '\t' });
                var r25 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    r25[i] = Convert.ToDouble(values[i], CultureInfo.InvariantCulture) / 100.0;
                }
                var index = 31;
                var r45 = new double[31];
                for (var i = 0; i < 31; i++, index++)
                {
                    r45[i] = Convert.ToDouble(values[index], CultureInfo.InvariantCulture) / 100.0;
                }
                var r110 = new double[31];
                for (var i = 0; i < 31; i++, index++)
                {
                    r110[i] = Convert.ToDouble(values[index], CultureInfo.InvariantCulture) / 100.0;
                }
                var result = new Dictionary<GeometryCode, double[]>
                                    {
                                        {GeometryCode.Geo25, r25},
                                        {GeometryCode.Geo45, r45},
                                        {GeometryCode.Geo110, r110}
                                    };
                Result = _disableCorrection ? result : BernsAndPeterson.CorrectToBYKmac(result);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #region Implementation of ICommandWithResult<out Dictionary<GeometryCode,double[]>>

        public Dictionary<GeometryCode, double[]> Result { get; private set; }

        #endregion
    }
}
