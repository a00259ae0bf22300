#region Using Directives

using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Drivers;
using System;
using System.Linq;
using System.Drawing;

#endregion

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will receive the dark image from the instrument as bitmap.
    /// </summary>
    public sealed class GetDarkImageCommand : CustomExecutionCommand, ICommandWithResult<Bitmap>
    {
        #region Properties

        /// <summary>
        /// The result of the command.
        /// </summary>
        public Bitmap Result { get; private set; }

        /// <summary>
        /// Enum value of the command.
        /// </summary>
        public override DriverCommand DriverCommand { get { return DriverCommand.GetDarkImage; } }

        /// <summary>
        /// Simple description of the functionality of the command.
        /// </summary>
        public override string CommandDescription { get { return "Will return the dark image as bitmap."; } }


        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="instrument">Instrument that will execute this command.</param>
        public GetDarkImageCommand(BYKConnection instrument)
            : base(instrument, 50) { }
        
        #endregion

    }
}
