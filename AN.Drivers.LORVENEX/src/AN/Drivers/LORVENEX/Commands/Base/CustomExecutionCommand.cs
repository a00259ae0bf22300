namespace AN.Drivers.LORVENEX.Commands.Base
{
    /// <summary>
    /// Represents a custom execution command that uses custom command call logic.
    /// </summary>
    public abstract class CustomExecutionCommand : BaseCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomExecutionCommand"/> class.
        /// </summary>
        /// <param name="connection">Reference to the instance of <see cref="BYKConnection"/> to be used for the command execution.</param>
        /// <param name="trials">Number of command execution trials.</param>
        protected CustomExecutionCommand(BYKConnection connection, int trials  = 50) : base(connection, trials)
        {
        }
    }
}
