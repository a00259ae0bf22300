/*
 * Reads one measurement reply from the instrument and turns it into six reflection curves keyed by
 * geometry. Execute opens the connection, pins a fixed two-byte payload and calls the native
 * formatted-command function in a retry loop. It then validates the last status and passes the
 * reply text to SetResult. SetResult splits the tab-separated reply into six consecutive blocks of
 * 31 numbers, scales each by 1/100 and stores them in Result. Connection exceptions are rethrown
 * as they are, other exceptions are wrapped with this command's DriverCommand, and finally closes
 * the handle and traces the elapsed time.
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
    public sealed class GetMeasurementUncorrectedSpectroCommand : CustomExecutionCommand, ICommandWithResult<Dictionary<GeometryCode, double[]>>
    {
        #region Overrides of CommandBase

        public override string CommandDescription
        {
            get { return "Retrieves the uncorrected reflection curves for each geometry."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetMeasurementUncorrectedSpectro; }
        }

        public GetMeasurementUncorrectedSpectroCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        /// The method is marked unsafe because it takes a raw pointer to the payload inside the
        /// fixed block below.
        /// </summary>
        public unsafe override void Execute()
        {
            var instrument = 0;
            var starttime = DateTime.Now.Ticks;
            try
            {
                Open(ref instrument);

                var returnedChars = 0;
                var res = 0u;
                var cmdObject = new byte[]
                                            {
                                                0xb4, //Class
                                                0x01, //Function
                                            };
                // The capacity is also passed to the native call as the buffer size, so these two
                // values must stay equal.
                var resultFromInstrument = new StringBuilder(NativeWrapper.USB_MAXRES);
                var trials = 0;
                // fixed pins cmdObject so the garbage collector cannot move it while the native
                // call holds the pointer; the pointer is valid only inside this block.
                fixed (byte* cmd = cmdObject)
                {
                    // Each pass counts an attempt first, so at most 50 native calls are made; the
                    // loop ends early on the first call that reports status 0 with at least one
                    // returned character.
                    do
                    {
                        trials++;
                        res = NativeMethods.BYKCom_FmtCommand(instrument,
                                                              cmd,
                                                              cmdObject.Length,
                                                              resultFromInstrument,
                                                              NativeWrapper.USB_MAXRES,
                                                              ref returnedChars);
                        if (res == 0 && returnedChars > 0)
                        {
                            break;
                        }
                    } while (trials < 50);
                }

                // After the loop, res and returnedChars hold the values from the last attempt, so
                // when all 50 attempts fail this check sees the final failure.
                if (!NativeWrapper.ValidateCmdOutput(res, returnedChars))
                {
                    throw new BYKmacInstrumentException("Error during measurement: " + NativeWrapper.GetDllErrorDescription(res, returnedChars));
                }
                var commandResult = resultFromInstrument.ToString();
                SetResult(commandResult);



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
                Close(instrument);

                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - starttime).TotalSeconds));
            }
        }



        #endregion

        #region Implementation of Command<out Dictionary<GeometryCode,double[]>>

        internal void SetResult(string commandResult)
        {
            try
            {
                // The reply needs at least 186 tab-separated fields (6 blocks of 31); extra fields
                // are ignored, and fewer cause an index out of range that is reported with the raw
                // reply.
                var items = commandResult.Split('\t');
                //15LH
                var geoMin15 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    // Values are parsed with the invariant culture, so "4523.5" reads as 4523.5 on
                    // any machine and is stored as 45.235.
                    geoMin15[i] = Convert.ToDouble(items[i], CultureInfo.InvariantCulture)/100;
                }
                //15HH
                var j = 31;
                var geoPlus15 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    geoPlus15[i] = Convert.ToDouble(items[j], CultureInfo.InvariantCulture)/100;
                    j++;
                }
                //25
                var geo25 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    geo25[i] = Convert.ToDouble(items[j], CultureInfo.InvariantCulture) / 100;
                    j++;
                }
                //45
                var geo45 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    geo45[i] = Convert.ToDouble(items[j], CultureInfo.InvariantCulture) / 100;
                    j++;
                }
                //75
                var geo75 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    geo75[i] = Convert.ToDouble(items[j], CultureInfo.InvariantCulture) / 100;
                    j++;
                }
                //110
                var geo110 = new double[31];
                for (var i = 0; i < 31; i++)
                {
                    geo110[i] = Convert.ToDouble(items[j], CultureInfo.InvariantCulture) / 100;
                    j++;
                }

                // The keys follow the block order of the reply, so the first 31 values always go
                // to GeoMin15 and the last 31 to Geo110.
                var result = new Dictionary<GeometryCode, double[]>
                                 {
                                     {GeometryCode.GeoMin15, geoMin15},
                                     {GeometryCode.GeoPlus15, geoPlus15},
                                     {GeometryCode.Geo25, geo25},
                                     {GeometryCode.Geo45, geo45},
                                     {GeometryCode.Geo75, geo75},
                                     {GeometryCode.Geo110, geo110},
                                 };
                Result = result;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        public Dictionary<GeometryCode, double[]> Result { get; private set; }
        #endregion
    }
}
