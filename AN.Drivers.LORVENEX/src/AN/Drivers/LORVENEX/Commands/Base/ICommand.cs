/*
 * Commands run through Execute; the generic variant adds a covariant, read-only Result.
 */
namespace AN.Drivers.LORVENEX.Commands.Base
{
    public interface ICommand
    {
        void Execute();
    }

    public interface ICommandWithResult<out T> : ICommand
    {
        T Result { get; }            
    }
}
