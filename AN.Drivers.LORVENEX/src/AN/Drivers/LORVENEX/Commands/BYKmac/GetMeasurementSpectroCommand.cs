/*
 * Fetches the reflection curves of six geometries by driving the native call itself. Execute opens
 * a handle and sends a fixed two-byte request, retrying until the call reports success with a
 * non-empty reply or the retry limit is reached. It then validates the last attempt and hands the
 * reply text to SetResult. SetResult cuts the tab-separated reply into six consecutive blocks of
 * 31 values, divides each by 100 and keys the curves by GeometryCode. The handle is closed and the
 * elapsed time traced in every case, even when a step throws.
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

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will retrieve the reflection curves for all 6 geometries.
    /// </summary>
    public sealed class GetMeasurementSpectroCommand : CustomExecutionCommand, ICommandWithResult<Dictionary<GeometryCode, double[]>>
    {
        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves the reflection curves for each geometry."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetMeasurementSpectro; } }

        public Dictionary<GeometryCode, double[]> Result { get; private set; }

        #endregion ICommand Members

        /// <summary>
        /// Constructor for GetMeasurementSpectroCommand
        /// </summary>
        /// <param name="instrument">Instance of reference to parent object, usually BYKmacConnection object.</param>
        public GetMeasurementSpectroCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        #region public methods

        /// <summary>
        /// main execution logic of command, inherited from Command
        /// </summary>
        public override unsafe void Execute()
        {
            // Starts at the default so the finally block has a value to pass to Close even when
            // Open throws before filling it in.
            var hndl = default(int);
            var startTicks = DateTime.Now.Ticks;

            try
            {
                this.Open(ref hndl);

                uint result;
                var cmd = new byte[] { 235, 0 };
                // The StringBuilder capacity must match the USB_MAXRES passed as the buffer size to
                // the native call.
                var sb = new StringBuilder(NativeWrapper.USB_MAXRES);
                var length = 0;
                var retryCounter = 0;

                // The fixed block pins cmd so the native function receives a stable pointer for
                // the whole retry loop; this is why Execute is declared unsafe.
                fixed (byte* command = cmd)
                {
                    // A do-while always makes at least one attempt. It stops early on the first
                    // call that returns 0 with a positive length, otherwise after
                    // Consts.DEFAULT_NUMBER_OF_RETRIES attempts, leaving result and length from
                    // the last try.
                    do
                    {
                        retryCounter++;
                        // sb and NativeWrapper.USB_MAXRES describe the same output buffer, and
                        // length receives how many characters the call wrote.
                        result = NativeMethods.BYKCom_FmtCommand(hndl, command, cmd.Length, sb, NativeWrapper.USB_MAXRES, ref length);

                        if (result == 0 && length > 0) break;
                    } while (retryCounter < Consts.DEFAULT_NUMBER_OF_RETRIES);
                }
                
                // Only the outcome of the final attempt is checked; a failure there becomes a
                // BYKmacInstrumentException whose text comes from GetDllErrorDescription.
                if (!NativeWrapper.ValidateCmdOutput(result, length))
                {
                    throw new BYKmacInstrumentException("Error during measurement: " + NativeWrapper.GetDllErrorDescription(result, length));
                }

                var cmdResult = sb.ToString();
                this.SetResult(cmdResult);
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(
                    this.DriverCommand,
                    "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.",
                    ex);
            }
            finally
            {
                // Close runs on success and failure alike, so the handle opened above is released
                // even when parsing fails.
                this.Close(hndl);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - startTicks).TotalSeconds));
            }
        }

        #endregion public methods

        /// <summary>
        /// Being internal, it can be called with any reply string from within the assembly, apart
        /// from Execute. Each field is divided by 100, so a field of "45.2" is stored as 0.452. The
        /// reply needs at least 186 fields: extra ones are ignored, while fewer make a loop throw,
        /// which is wrapped below.
        /// </summary>
        internal void SetResult(string commandResult)
        {
            try
            {
                var items = commandResult.Split('\t');

                // first row: geometry -15m
                var curveMin15 = new double[31];
                for (var pos = 0; pos < 31; pos++)
                {
                    curveMin15[pos] = Convert.ToDouble(items[pos], CultureInfo.InvariantCulture) / 100;
                }

                // second row: geometry -15+
                var curvePlus15 = new double[31];
                // nextPos picks up at 31 because the first block read indices 0 to 30 directly
                // through pos. From here it keeps running across the remaining blocks, so curve25
                // reads 62 to 92 and curve110 ends at 185.
                var nextPos = 31;
                {
                    for (var pos = 0; pos < 31; pos++)
                    {
                        curvePlus15[pos] = Convert.ToDouble(items[nextPos], CultureInfo.InvariantCulture) / 100;
                        nextPos++;
                    }
                }

                // third row: geometry 25
                var curve25 = new double[31];
                {
                    for (var pos = 0; pos < 31; pos++)
                    {
                        curve25[pos] = Convert.ToDouble(items[nextPos], CultureInfo.InvariantCulture) / 100;
                        nextPos++;
                    }
                }

                // fourth row: geometry 45
                var curve45 = new double[31];
                {
                    for (var pos = 0; pos < 31; pos++)
                    {
                        curve45[pos] = Convert.ToDouble(items[nextPos], CultureInfo.InvariantCulture) / 100;
                        nextPos++;
                    }
                }

                // fifth row: geometry 75
                var curve75 = new double[31];
                {
                    for (var pos = 0; pos < 31; pos++)
                    {
                        curve75[pos] = Convert.ToDouble(items[nextPos], CultureInfo.InvariantCulture) / 100;
                        nextPos++;
                    }
                }

                // sixth row: geometry 110
                var curve110 = new double[31];
                {
                    for (var pos = 0; pos < 31; pos++)
                    {
                        curve110[pos] = Convert.ToDouble(items[nextPos], CultureInfo.InvariantCulture) / 100;
                        nextPos++;
                    }
                }

                // Keys follow the block order of the reply: the first block is GeoMin15 and the
                // sixth Geo110.
                var result = new Dictionary<GeometryCode, double[]>()
                {
                    { GeometryCode.GeoMin15, curveMin15 },
                    { GeometryCode.GeoPlus15, curvePlus15 },
                    { GeometryCode.Geo25, curve25 },
                    { GeometryCode.Geo45, curve45 },
                    { GeometryCode.Geo75, curve75 },
                    { GeometryCode.Geo110, curve110 },
                };

                this.Result = result;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
