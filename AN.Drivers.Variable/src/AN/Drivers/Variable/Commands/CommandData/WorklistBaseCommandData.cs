/*
 * Base for the worklist requests and replies, which share the worklist command name.
 */
using AN.Drivers.Variable.Driver;

namespace AN.Drivers.Variable.Commands.CommandData
{
    public class WorklistBaseCommandData : BaseCommandData
    {
        public override string Cmd { get; set; } = "worklist";
    }
}
