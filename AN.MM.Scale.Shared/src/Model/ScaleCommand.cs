/*
 * Command paired with a numeric Value, which defaults to zero when left unset.
 */
namespace AN.MM.Scale.Shared.Model
{
    public class ScaleCommand
    {
        public CommandType CommandType { get; set; }
        public double Value { get; set; }

        public ScaleCommand(CommandType commandType)
        {
            CommandType = commandType;
        }
    }
}
