using ZALMEDEX.InstrumentManager.Common.DataEntities;
using ZALMEDEX.InstrumentManager.UI.Helpers;
using System.Web.Http;

namespace ZALMEDEX.InstrumentManager.UI.Owin.WebApi
{
    [RoutePrefix("api/spectroMeasurements")]
    public class WorklistController : ApiController
    {
        [HttpPost]
        [Route("{instrumentType}/{instrumentId}/sync")]
        public IHttpActionResult AddWorklist(string instrumentType, string instrumentId, Worklist worklist)
        {
            var result = InstrumentHelper.GetSpectroInstrument(instrumentType, instrumentId).Sync(worklist);

            return Ok(result);
        }
    }
}
