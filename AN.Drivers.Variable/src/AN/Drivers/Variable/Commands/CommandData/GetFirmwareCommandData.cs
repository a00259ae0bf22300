/*
 * Carries the fw_ver reply, split into main and sub version strings that device info shows joined
 * as Main-Sub.
 */
namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetFirmwareCommandData : BaseCommandData
    {
        public string Main { get; set; }
        public string Sub { get; set; }

        public override string ToString()
        {
            return "cmd: " + Cmd + ", Main " + Main + ", Sub " + Sub;
        }

        public override string Cmd { get; set; } = "fw_ver";
    }
}
