/*
 * Sets a target relative to the current tare. ExecuteCommand sends "T", the first valid "T" reply
 * supplies the tare weight, and the command then sends "TA" with the tare plus the requested
 * weight in grams, to one decimal. A reply starting with "TA " finishes it, and "ES" throws
 * CommandNotSupportedByDeviceException out of OnNext into the connection's receive handler.
 */
using System;
using System.Globalization;
using System.Linq;
using Mettler.Driver.Internal.Exceptions;

namespace Mettler.Driver.Internal.Command
{
    internal class SetTargetWeightCommand : AbstractCommand
    {
        private readonly double _newTargetWeight;

        /// <summary>
        /// Keeps a second "T" reply from sending "TA" again; once it is set, each later line only
        /// matters if it starts with "TA ".
        /// </summary>
        private bool _tareWeightReceived = false;
        private double _lastTareWeight = double.MinValue;

        public SetTargetWeightCommand(double newTargetWeight, IScaleConnection scaleConnection) 
            : base(scaleConnection, new[] { "ES", "T ", "TA "})
        {
            _newTargetWeight = newTargetWeight;
        }

        public override void ExecuteCommand()
        {
            SendCommand("T");
        }

        protected override void OnCommandResponseReceived(string command)
        {
            if (command == "ES")
            {
                throw new CommandNotSupportedByDeviceException(nameof(SetTargetWeightCommand));
            }

            if (command.StartsWith("TA "))
            {
                base.Finish();
            }

            if(_tareWeightReceived)
            {
                // skip tare weight if weight is already set
                return;
            }

            bool tareWeightSet = SetTareWeight(command);

            if (tareWeightSet)
            {
                SetTargetWeight();
            }
        }

        private bool SetTareWeight(string command)
        {
            string[] blocks = command.Split(' ').Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();

            // Example: "T S 5.0 g" gives the blocks T, S, 5.0 and g, so the tare is 5.0; fewer
            // blocks or an unparsable third block leave the tare unset.
            if (blocks.Length < 4)
            {
                return false;
            }

            if (!blocks[0].ToUpper().Equals("T"))
            {
                return false;
            }

            if (!double.TryParse(blocks[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double weight))
            {
                return false;
            }

            _lastTareWeight = weight;
            _tareWeightReceived = true;

            return true;
        }

        private void SetTargetWeight()
        {
            // Example: a tare of 5.0 and a target of 20.26 give 25.26, which F1 formatting sends
            // as "TA 25.3 g".
            double appliedWeight = _lastTareWeight + _newTargetWeight;

            SendCommand("TA " + appliedWeight.ToString("F1", CultureInfo.InvariantCulture) + " g");
        }
    }
}
