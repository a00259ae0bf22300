/*
 * Receives label print requests from connected clients, turns the label type name into a
 * PrintHelper label type and passes the JSON payload and the hub's logger to PrintHelper.Print.
 * The logger comes from the shared SimpleIoc container when the hub is built; nothing is sent back
 * to the caller.
 */
namespace AN.InstrumentManager.UI.SignalR
{
    using AN.IM.Shared.Logger;
    using AN.InstrumentManager.UI.Helpers;

    using GalaSoft.MvvmLight.Ioc;

    using Microsoft.Owin.Hosting.Services;

    public class PrintLabelHub : BaseHub
    {
        #region Fields

        private readonly ILogger _logger;

        #endregion

        public PrintLabelHub()
        {
            // Resolved from the global container on every construction, so a logger must be
            // registered before any client calls this hub.
            this._logger = SimpleIoc.Default.GetInstance<ILogger>();
        }

        /// <summary>
        /// The connectionId and clientName are only written to the log here; no reply or event goes
        /// to the client.
        /// </summary>
        public void Print(string clientName, string connectionId, string json, string labelType)
        {
            _logger.LogInfo("invoked by " + clientName + ", connection ID " + connectionId + ", labeltype " + labelType);

            PrintHelper.LabelType labelTypeMapped;

            // Matching is exact and case-sensitive; unknown or null values fall back to Formula,
            // same as "formula".
            switch (labelType)
            {
                case "mix":
                    labelTypeMapped = PrintHelper.LabelType.Mix;
                    break;
                case "distributor":
                    labelTypeMapped = PrintHelper.LabelType.Distributor;
                    break;
                case "mixlite":
                    labelTypeMapped = PrintHelper.LabelType.MixLite;
                    break;
                // This key alone is mixed-case, so "uficode" falls through to Formula.
                case "ufiCode":
                    labelTypeMapped = PrintHelper.LabelType.UfiCode;
                    break;
                case "commercialproductformula":
                    labelTypeMapped = PrintHelper.LabelType.CommercialProductFormula;
                    break;
                case "commercialproductmix":
                    labelTypeMapped = PrintHelper.LabelType.CommercialProductMix;
                    break;
                case "formula":
                    labelTypeMapped = PrintHelper.LabelType.Formula;
                    break;
                default:
                    labelTypeMapped = PrintHelper.LabelType.Formula;
                    break;
            }

            PrintHelper.Print(json, labelTypeMapped, _logger);
        }
    }
}
