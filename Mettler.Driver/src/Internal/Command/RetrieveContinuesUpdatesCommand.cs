/*
 * Streams weights. ExecuteCommand sends "SIR", and each later line starting with "S " is parsed
 * and raised as NewWeightReceived if it differs enough from the last raised weight. Stop only
 * sends "@"; the command finishes when a line starting with "I4" arrives or when the connection
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AN.MM.Scale.Shared.EventArgs;

namespace Mettler.Driver.Internal.Command
{
    internal class RetrieveContinuesUpdatesCommand : AbstractCommand
    {
        private const double WeightCompareTolerance = 0.01;

        public event EventHandler<WeightReceivedEventArgs> NewWeightReceived;
        /// <summary>
        /// Starts at double.MinValue so the first parsed weight always passes the change filter.
        /// </summary>
        private double _previousWeightValue = double.MinValue;

        public RetrieveContinuesUpdatesCommand(IScaleConnection scaleConnection)
            : base(scaleConnection, new List<string> {"S ", "I4 "})
        {
        }

        public void Stop()
        {
            SendCommand("@");
        }

        public override void ExecuteCommand()
        {
            SendCommand("SIR");
        }

        protected override void OnCommandResponseReceived(string command)
        {
            if (command.StartsWith("I4"))
            {
                Finish();
                return;
            }

            ParseWeightReceived(command);
        }

        private void ParseWeightReceived(string command)
        {
            // Example: "S S   12.34 g" gives the blocks S, S, 12.34 and g, so the weight is 12.34;
            // a sign and a decimal point are allowed, thousands separators are not.
            string[] blocks = command.Split(' ').Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();

            if (blocks.Length < 3)
            {
                return;
            }

            if (!blocks[0].ToUpper().Equals("S"))
            {
                return;
            }

            if (!double.TryParse(blocks[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double weight))
            {
                return;
            }

            // Duplicate filter (weight change filter)
            if (Math.Abs(weight - _previousWeightValue) < WeightCompareTolerance)
            {
                return;
            }
            _previousWeightValue = weight;

            NewWeightReceived?.Invoke(this, new WeightReceivedEventArgs(weight));
        }
    }
}
