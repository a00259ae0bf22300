/*
 * Collects texture raw data from the instrument through eight chained requests and assembles them
 * into one TextureData result. GetCommandObjects yields the requests tagged with keys 1 to 8.
 * SetResult dispatches each reply by its key to a parser that fills the shared Result object. Keys
 * 1 to 4 add one TextureCameraData entry per camera geometry, and keys 5 and 6 write into those
 * four entries, so they require the entries already added. Keys 7 and 8 set the texture constants
 * and the version text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetTextureDataCommand :ChainedCommand<int>, ICommandWithResult<TextureData>
    {

        #region Overrides of CommandBase

        public override string CommandDescription
        {
            get { return "Retrieves all raw data which is used in the texture calculation."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetTextureData; }
        }

        public GetTextureDataCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }
        #endregion

        #region Implementation of Command<out TextureData>

        public TextureData Result { get; private set; }

        #endregion

        #region Overrides of ChainedCommand<int>

        /// <summary>
        /// The keys given here are what SetResult switches on; keys 5 and 6 look up all four
        /// geometry entries, so the four distribution requests must stay ahead of them.
        /// </summary>
        protected override IEnumerable<CommandObject<int>> GetCommandObjects()
        {
            yield return new CommandObject<int>(1, GetTextureDistributionCommandObject(CameraGeometry.A15));
            yield return new CommandObject<int>(2, GetTextureDistributionCommandObject(CameraGeometry.A45));
            yield return new CommandObject<int>(3, GetTextureDistributionCommandObject(CameraGeometry.A75));
            yield return new CommandObject<int>(4, GetTextureDistributionCommandObject(CameraGeometry.Diff));
            yield return new CommandObject<int>(5, new byte[]
                                   {
                                       0x9e, //Class
                                       0x00, //Function
                                   });
            yield return new CommandObject<int>(6, new byte[]
                                   {
                                       0x97, //Class
                                       0x00, //Function
                                   });
            yield return new CommandObject<int>(7, new byte[]
                                   {
                                       0x87, //Class
                                       0x00, //Function
                                   });
            yield return new CommandObject<int>(8, new byte[]
                                   {
                                       0x86, //Class
                                       0x00, //Function
                                   });
        }

        protected override void SetResult(int key, string commandResult)
        {
            // Result is created only while it is null, so the dictionary built here, sized for
            // four geometries, collects the entries from every later key.
            if (Result == null)
            {
                //Start of new serie of commands
                Result = new TextureData
                             {
                                 TextureCameraData = new Dictionary<CameraGeometry, TextureCameraData>(4)
                             };
            }
            switch (key)
            {
                case 1:
                    ParseGeometry(commandResult, CameraGeometry.A15);
                    break;
                case 2:
                    ParseGeometry(commandResult, CameraGeometry.A45);
                    break;
                case 3:
                    ParseGeometry(commandResult, CameraGeometry.A75);
                    break;
                case 4:
                    ParseGeometry(commandResult, CameraGeometry.Diff);
                    break;
                case 5:
                    //ViupCorrected
                    ParseViupCorrected(commandResult);
                    break;
                case 6:
                    //ViupRaw
                    ParseViupRaw(commandResult);
                    break;
                case 7:
                    //Texture Constants
                    ParseTextureConstants(commandResult);
                    break;
                // Version fields are joined with dots, so the reply "2\t1\t0" becomes "2.1.0".
                case 8:
                    //Texture algorithm version
                    var items = commandResult.Split('\t');
                    Result.TextureAlgorithmVersion = String.Join(".", items);
                    break;
                // Keys outside 1 to 8 are ignored and leave Result unchanged.
                default:
                    break;
            }
        }


        #endregion

        #region Helpers

        private void ParseTextureConstants(string commandResult)
        {
            var items = commandResult.Split('\t');
            // Every tab-separated field must parse as a number in the invariant culture; the array
            // gets one element per field.
            Result.TextureConstants =
                items.Select(t => Convert.ToDouble(t, CultureInfo.InvariantCulture)).ToArray();
        }

        private void ParseViupRaw(string commandResult)
        {
            var items = commandResult.Split('\t');
            var values = items.Select(t => Convert.ToDouble(t, CultureInfo.InvariantCulture)).ToArray();
            var rColour = new double[15];
            var gColour = new double[15];
            var bColour = new double[15];
            var lStar = new double[15];
            int index = 0;
            // Values are taken in groups of four: the first of each group goes to A15, the second
            // to A45, the third to A75 and the fourth to Diff. 60 values fill all 15 slots. Fewer
            // values in groups of four leave trailing zeros, while more than 60, or a count not
            // divisible by four, runs past an array and throws.
            for (int i = 0; i < values.Length; )
            {
                rColour[index] = values[i++];
                gColour[index] = values[i++];
                bColour[index] = values[i++];
                lStar[index++] = values[i++];
            }
            // These lookups throw KeyNotFoundException if any of the four geometry entries was not
            // added by keys 1 to 4.
            Result.TextureCameraData[CameraGeometry.A15].ViupRaw = rColour;
            Result.TextureCameraData[CameraGeometry.A45].ViupRaw = gColour;
            Result.TextureCameraData[CameraGeometry.A75].ViupRaw = bColour;
            Result.TextureCameraData[CameraGeometry.Diff].ViupRaw = lStar;
        }

        private void ParseViupCorrected(string commandResult)
        {
            var items = commandResult.Split('\t');
            var values = items.Select(t => Convert.ToDouble(t, CultureInfo.InvariantCulture)).ToArray(); 
            var rColour = new double[14];
            var gColour = new double[14];
            var bColour= new double[14];
            var lStar = new double[14];
            int index = 0;
            // Same grouping as ParseViupRaw but with 14 slots per array, so exactly 56 values fill
            // them.
            for (int i = 0; i < values.Length; )
            {
                rColour[index] = values[i++];
                gColour[index] = values[i++];
                bColour[index] = values[i++];
                lStar[index++] = values[i++];
            }
            Result.TextureCameraData[CameraGeometry.A15].ViupCorrected = rColour;
            Result.TextureCameraData[CameraGeometry.A45].ViupCorrected = gColour;
            Result.TextureCameraData[CameraGeometry.A75].ViupCorrected = bColour;
            Result.TextureCameraData[CameraGeometry.Diff].ViupCorrected = lStar;
        }

        /// <summary>
        /// The reply must hold at least 1028 fields: four header fields followed by 1024 histogram
        /// bins; fewer make Array.Copy throw, and any fields past the 1028th are ignored.
        /// </summary>
        private void ParseGeometry(string commandResult, CameraGeometry geometry)
        {
            var items = commandResult.Split('\t');
            var header = new string[4];
            var bins = new string[1024];
            Array.Copy(items, 0, header, 0, 4);
            Array.Copy(items, 4, bins, 0, 1024);
            // The two histogram limits and the exposure are parsed as integers, so a field such as
            // "12" is accepted but "12.0" throws a FormatException.
            var minHistogram = Convert.ToInt32(header[0]);
            var maxHistogram = Convert.ToInt32(header[1]);
            // Dictionary.Add throws if this geometry already has an entry in the current Result.
            Result.TextureCameraData.Add(geometry, new TextureCameraData
                                                        {
                                                            DarkValue = Convert.ToDouble(header[2], CultureInfo.InvariantCulture),
                                                            CameraExposure = Convert.ToInt32(header[3]),
                                                            Histogram = bins.Select(t => Convert.ToDouble(t, CultureInfo.InvariantCulture)).ToArray(),
                                                            HistogramMin = minHistogram,
                                                            HistogramMax = maxHistogram
                                                        });
        }

        private byte[] GetTextureDistributionCommandObject(CameraGeometry geometry)
        {
           // Convert.ToByte on the enum sends its underlying numeric value as the third byte and
           // throws OverflowException for values outside 0 to 255.
           return new byte[]
                       {
                           0x99, // Class
                           0x00, //Function
                           Convert.ToByte(geometry), //Geometry
                       };
        }
        #endregion
    }
}
