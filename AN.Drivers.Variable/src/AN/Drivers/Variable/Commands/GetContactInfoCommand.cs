/*
 * Asks whether the contact pins are pressed: GetCommandData sends a bare request with only the
 * contact-info word, and SetResult reads the one reply line into GetContactInfoCommandData.
 */
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands
{
    internal class GetContactInfoCommand : SingleCommand<GetContactInfoCommandData>
    {
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "This command asks whether the contact pins are pressed";

        public override DriverCommand DriverCommand => DriverCommand.GetContactInfo;

        public GetContactInfoCommand(IVariableConnection connection) : base(connection, 2)
        {
        }

        protected override BaseCommandData GetCommandData()
        {
            return new BaseCommandData(InstrumentCommandWord.ContactInfo);
        }

        protected override bool SetResult(string[] jsonResponse)
        {
            Result = BaseCommandData.DeserializeOneLine<GetContactInfoCommandData>(jsonResponse);
            // Result holds the parsed reply even when the word does not match and false is
            // returned.
            return Result.Cmd == InstrumentCommandWord.ContactInfo;
        }
    }
}
