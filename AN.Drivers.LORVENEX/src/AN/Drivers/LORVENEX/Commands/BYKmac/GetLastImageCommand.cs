#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Linq;
using System.Diagnostics;
using System.Drawing;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will receive the last image from the instrument as bitmap.
    /// </summary>
    public sealed class GetLastImageCommand : CustomExecutionCommand, ICommandWithResult<Bitmap>
    {
        #region Properties

        /// <summary>
        /// The result of the command.
        /// </summary>
        public Bitmap Result { get; private set; }
        
        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetLastImage; } }
        
        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Will return the last image as bitmap."; } } 

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetLastImageCommand(BYKConnection instrument)
            : base(instrument, 50) { }
        
        #endregion

        
        #region Public methods

        /// <summary>
        /// Executes the command on an instrument connection.
        /// </summary>
        public override void Execute()
        {
            // Zero keeps the Close call in the finally block valid if Open fails.
            int connHandle = 0;
            long startTicks = DateTime.Now.Ticks;

            try
            {
                Open(ref connHandle);
                // The bitmap comes back from the helper while the connection is still open; the
                // connection is closed afterwards in the finally block.
                Result = CommandHelper.GetLastCameraImage(connHandle);
            }
            catch (Exceptions.BYKConnectionException)
            {
                // Connection failures are rethrown as they are, while other errors are wrapped
                // with this command's enum value.
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                Close(connHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - startTicks).TotalSeconds));
            }
        }
        #endregion
    }
}
