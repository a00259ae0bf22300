/*
 * One POST endpoint that syncs a posted worklist with the spectro instrument found from the route
 * type and id, returning the sync result.
 */
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.UI.Helpers;
using System.Web.Http;

namespace AN.InstrumentManager.UI.Owin.WebApi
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
