/*
 * Asks the instrument for its outlier settings with a two-byte payload and parses the reply into
 * one BYKmacOutlierSettings object. GetCommandObject supplies the request, and SetResult, an
 * override of the SingleCommand hook, turns a tab-separated reply into Result or reports a parse
 * failure with the raw text.
 */
using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetOutlierSettingsCommand : SingleCommand, ICommandWithResult<BYKmacOutlierSettings>
    {
        public override string CommandDescription
        {
            get { return "Retrieves the outlier settings"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetOutlierSettings; }
        }

        public GetOutlierSettingsCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }


        protected override byte[] GetCommandObject()
        {
            return new byte[]
                       {
                           0xf, // Class
                           0x01, //Function
                       };
        }


        protected override void SetResult(string commandResult)
        {
            try
            {
                // The first six fields map, in order, to OutlierSetting15m, 15p, 25, 45, 75 and
                // 110; extra fields are ignored, and fewer than six throw an index error that is
                // reported with the raw reply.
                var items = commandResult.Split('\t');

                // Parsing uses the invariant culture, so a reply field "2.5" gives 2.5 even where
                // the current culture uses a comma as its decimal separator.
                Result = new BYKmacOutlierSettings
                             {
                                 OutlierSetting15m = Convert.ToDouble(items[0], CultureInfo.InvariantCulture),
                                 OutlierSetting15p = Convert.ToDouble(items[1], CultureInfo.InvariantCulture),
                                 OutlierSetting25 = Convert.ToDouble(items[2], CultureInfo.InvariantCulture),
                                 OutlierSetting45 = Convert.ToDouble(items[3], CultureInfo.InvariantCulture),
                                 OutlierSetting75 = Convert.ToDouble(items[4], CultureInfo.InvariantCulture),
                                 OutlierSetting110 = Convert.ToDouble(items[5], CultureInfo.InvariantCulture)
                             };

            } catch(Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #region Implementation of ICommandWithResult<out BYKmacOutlierSettings>

        public BYKmacOutlierSettings Result { get; private set; }

        #endregion
    }
}
