/*
 * Minimal contract for a runnable device command; Execute reports success as a bool.
 */
namespace AN.Drivers.Variable.Commands.BaseCommands
{
    internal interface ICommand
    {
        bool Execute();
    }
}
