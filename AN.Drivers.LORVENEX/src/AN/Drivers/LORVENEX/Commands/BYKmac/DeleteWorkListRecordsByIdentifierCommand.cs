/*
 * Deletes one worklist record by identifier. It sends a four-byte command object: two fixed bytes,
 * then the identifier as a 16-bit value with the low byte first.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    using Base;

    using AN.Drivers.LORVENEX.Enums;

    /// <summary>
    /// Deletes a worklist record from the device.
    /// </summary>
    public sealed class DeleteWorkListRecordsByIdentifierCommand : SimpleCommand
    {
        #region Fields (1)

        private readonly int _identifier;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteWorkListRecordsByIdentifierCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="identifier">The identifier.</param>
        public DeleteWorkListRecordsByIdentifierCommand(BYKConnection instrument, int identifier)
            : base(instrument, 50)
        {
            _identifier = identifier;
        }

        #endregion Constructors

        #region Properties (2)

        public override string CommandDescription
        {
            get
            {
                return "This command will delete a specific worklist record by its identifier.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.DeleteWorklistRecordByIdentifier;
            }
        }

        #endregion Properties

        #region Methods (1)

        // Protected Methods (1) 

        protected override byte[] GetCommandObject()
        {
            // The ushort cast applies before % and /, so the identifier is reduced to 16 bits
            // first; for example, 1000 gives {15, 21, 232, 3}. In an unchecked context, values
            // outside 0–65535 wrap, so 65536 sends record 0 and -1 sends 65535.
            return new byte[] { 15, 21, System.Convert.ToByte((ushort) _identifier % 256), System.Convert.ToByte((ushort) _identifier / 256) };
        }
        #endregion Methods
    }
}
