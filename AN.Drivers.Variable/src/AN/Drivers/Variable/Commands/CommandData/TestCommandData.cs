/*
 * Holds a test reply as a single Result string and sets no Cmd of its own.
 */
namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class TestCommandData : BaseCommandData
    {
        public string Result { get; set; }

        public override string ToString()
        {
            return "cmd: " + Cmd + ", result: " + Result;
        }
    }
}
