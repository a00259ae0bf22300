/*
 * Web API endpoints under api/mixJobsQueue that manage the mix job queue of one instrument. Each
 * action looks up the instrument with InstrumentHelper.GetQueueableInstrument using the type and
 * id from the route. It then makes one queue call and returns that call's result with status 200.
 * Nothing here catches exceptions, so lookup or queue failures are passed on to Web API's error
 * handling.
 */
using System.Web.Http;
using AN.InstrumentManager.UI.Helpers;
using AN.MM.Mix.Process;

namespace AN.InstrumentManager.UI.Owin.WebApi
{
    [RoutePrefix("api/mixJobsQueue")]
    public class MixJobsQueueController : ApiController
    {
        [HttpPost]
        [Route("{instrumentType}/{instrumentId}/createFromMixLog")]
        public IHttpActionResult QueueMixJobFromMixLog(string instrumentType, string instrumentId, MixLog mixLog)
        {
            // Starts a mix from the posted log. Whatever StartMix returns is sent back as the
            // response body.
            var result = InstrumentHelper.GetQueueableInstrument(instrumentType, instrumentId).StartMix(mixLog);

            return Ok(result);
        }

        [HttpGet]
        [Route("{instrumentType}/{instrumentId}/results")]
        public IHttpActionResult GetMixJobResults(string instrumentType, string instrumentId)
        {
            // GET and DELETE share the results route template and are told apart by HTTP verb.
            var resultInfo = InstrumentHelper.GetQueueableInstrument(instrumentType, instrumentId).GetMixJobResults();

            return Ok(resultInfo);
        }

        [HttpDelete]
        [Route("{instrumentType}/{instrumentId}/byMixLogReference/{mixLogId}/layer/{layerDisplayNumber}")]
        public IHttpActionResult DeleteMixJobByMixLogReference(string instrumentType, string instrumentId, string mixLogId, int layerDisplayNumber)
        {
            // A single queued job is identified by its mix log id together with the layer display
            // number from the route.
            var result = InstrumentHelper.GetQueueableInstrument(instrumentType, instrumentId).DeleteMix(mixLogId, layerDisplayNumber);

            return Ok(result);
        }

        [HttpDelete]
        [Route("{instrumentType}/{instrumentId}/results")]
        public IHttpActionResult DeleteAllMixJobResults(string instrumentType, string instrumentId)
        {
            // Clears every stored mix job result for the instrument and returns the outcome
            // reported by ClearResults.
            var result = InstrumentHelper.GetQueueableInstrument(instrumentType, instrumentId).ClearResults();

            return Ok(result);
        }
    }
}
