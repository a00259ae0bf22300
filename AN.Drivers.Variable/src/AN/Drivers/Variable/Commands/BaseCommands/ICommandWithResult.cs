/*
 * Adds a typed result to a command; covariant T lets callers read it as a base type.
 */
namespace AN.Drivers.Variable.Commands.BaseCommands
{
    internal interface ICommandWithResult<out T> : ICommand
    {
        T Result { get; }

        bool HasMultilineResponse { get; }
    }
}
