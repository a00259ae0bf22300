using AN.Drivers.LORVENEX.Drivers;

namespace AN.Drivers.LORVENEX.Commands.Base
{
    /// <summary>
    ///     Defines the command object that can be passed towards the BYK647 Driver.
    /// </summary>
    public class CommandObject<T>
    {
        /// <summary>
        ///     Gets or sets the command.
        /// </summary>
        /// <value>
        ///     The command.
        /// </value>
        public byte[] Command { get; private set; }

        /// <summary>
        ///     Gets or sets the command key.
        /// </summary>
        /// <value>
        ///     The command key.
        /// </value>
        public T Key { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommandObject{T}" /> class.
        /// </summary>
        /// <param name="key">The command key.</param>
        /// <param name="command">The command.</param>
        public CommandObject(T key, byte[] command)
        {
            // The array is kept by reference and not copied, so changing it after construction
            // changes the command that is sent.
            Command = command;
            // The key is stored as given; no check is made for null or duplicate keys.
            Key = key;
        }
    }
}
