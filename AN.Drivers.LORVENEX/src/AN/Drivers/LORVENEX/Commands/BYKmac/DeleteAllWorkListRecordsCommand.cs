/*
 * Defines a parameterless instrument command that only supplies its payload through
 * GetCommandObject, along with the DriverCommand and description that identify it to the
 * SimpleCommand base.
 */
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command can be used to delete all items in the worklist.
    /// </summary>
    public sealed class DeleteAllWorkListRecordsCommand : SimpleCommand
    {
        #region Overrides of CommandBase

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.DeleteAllWorklistRecords;
            }
        }

        public override string CommandDescription
        {
            get
            {
                return "This command will delete all worklist (measured) items.";
            }
        }

        public DeleteAllWorkListRecordsCommand(BYKConnection instrument) 
            : base(instrument, 50)
        {
            
        }

        /// <summary>
        /// No parameter bytes follow the class and function bytes, so a new two-byte array with the
        /// same content is built on every call.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[]
                {
                    0x0E, // Class
                    0x15, //Function
                };
        }

        #endregion
    }
}
