/*
 * Driver for the scale's REST interface. The constructor checks the ConnectionInfo and builds one
 * proxy on its base URL. Each method then serializes a request body with Newtonsoft, posts it or
 * issues a GET through the proxy, and reads the reply. Because the proxy turns most failures into
 * a 400 or 404 response, methods report failure as false, null or an empty container. Reading
 * results is the involved part. The body is patched with a regex, parsed as a list of ResultV15 or
 * else as a ResultInfo object, and any zero totals are filled from the component weights.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using log4net;
using RENNEDOR.Vision.Driver.Constants;
using RENNEDOR.Vision.Driver.Exceptions;
using RENNEDOR.Vision.Driver.Model;
using RENNEDOR.Vision.Driver.Model.Action;

namespace RENNEDOR.Vision.Driver
{
    public class RENNEDORVisionScale : IPMAVisionScale
    {

        #region "Member Vars/Props"

        /// <summary>
        /// The logger is named after the proxy type, so both classes log under the same name.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(RENNEDORVisionScaleProxy));

        private readonly RENNEDORVisionScaleProxy _scaleProxy;

        private ConnectionInfo ConnectionInfo { get; }

        #endregion

        #region "Constructors/Destructor"

        public RENNEDORVisionScale(ConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException(nameof(connectionInfo));
            }

            // Checking here ensures that BaseUrl is not null when the proxy is created.
            if (!connectionInfo.IsValid())
            {
                throw new ArgumentException("Ip address or content type is invalid");
            }

            ConnectionInfo = connectionInfo;
            _scaleProxy = new RENNEDORVisionScaleProxy(ConnectionInfo.BaseUrl);
        }

        #endregion

        #region "Methods"

        public bool SendJob(Job job)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            // Waits 100 ms before each job post. DeleteJob waits the same way.
            Thread.Sleep(Constants.Constants.SendJobSyncDelay);

            try
            {
                // The body is always JSON text, whatever ContentType says. ContentType is only the
                // header value.
                var result = _scaleProxy.Post(Constants.UriConstants.JobsUri, JsonConvert.SerializeObject(job),
                    Encoding.UTF8, ConnectionInfo.ContentType);

                return result.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                return false;
            }

        }

        public string GetCurrentJob()
        {
            // Null when the status request fails.
            return GetScaleStatus()?.CurrentJob;
        }

        public bool DeleteJob(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                // The rejected id becomes the exception message, so the message is empty for null
                // or blank input.
                throw new ArgumentException(id);
            }

            Thread.Sleep(Constants.Constants.SendJobSyncDelay);

            var result = _scaleProxy.Post(Constants.UriConstants.DeleteUri, JsonConvert.SerializeObject(new DeleteAction
            {
                Id = id
            }), Encoding.UTF8, ConnectionInfo.ContentType);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Unlike DeleteJob, this neither validates the id nor waits before posting.
        /// </summary>
        public bool DeleteJobResult(string id)
        {
            var result = _scaleProxy.Post(Constants.UriConstants.DeleteResultUri, JsonConvert.SerializeObject(new DeleteAction
                {
                    Id = id
                }), Encoding.UTF8, ConnectionInfo.ContentType);

            return result.IsSuccessStatusCode;
        }

        public bool DeleteJobResults(System.Collections.Generic.IEnumerable<string> ids)
        {
            // All ids go in a single posted array to the same endpoint as DeleteJobResult. An
            // empty sequence posts "[]", and a null sequence throws from Select.
            var idActions = ids.Select(x => new DeleteAction {Id = x}).ToArray();

            var result = _scaleProxy.Post(Constants.UriConstants.DeleteResultUri, JsonConvert.SerializeObject(idActions), Encoding.UTF8, ConnectionInfo.ContentType);

            return result.IsSuccessStatusCode;
        }

        public Status GetScaleStatus()
        {
            Status status = null;

            try
            {
                var response = _scaleProxy.Get(Constants.UriConstants.StatusUri, ConnectionInfo.ContentType);
                if (response.IsSuccessStatusCode)
                {
                    // Null is also returned when the request or parsing fails, with the failure
                    // logged.
                    status = JsonConvert.DeserializeObject<Status>(response.Content);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }

            return status;
        }

        /// <summary>
        /// Downloads every result and keeps the last one whose Id matches. It returns null if none
        /// match or the download fails.
        /// </summary>
        public Result GetJobResult(string id)
        {
            Result result = null;
            var results = GetAllJobResults().Results.Where(jobResult => jobResult.Id == id);
            foreach (var item in results)
            {
                result = item;
            }
            return result;
        }

        public ResultInfo GetAllJobResults()
        {
            var response = _scaleProxy.Get(Constants.UriConstants.ResultsUri, ConnectionInfo.ContentType);

            if (!response.IsSuccessStatusCode)
            {
                // An empty ResultInfo is returned, so callers can't tell a failed request from an
                // empty scale.
                Log.Info($"Request to get jobs results was unsuccessful, statusCode: ${response.StatusCode}");
                return new ResultInfo();
            }

            ResultInfo results = new ResultInfo();

            var content = response.Content;
            // Remove : - from totalweighed
            var pattern = @" {0,1}\""TotalWeighed\"" {0,1}: {0,1}\- {0,1},";
            // For example, ` "TotalWeighed" : - ,` becomes `"TotalWeighed": 0,`, which lets the
            // value parse as a double.
            content = Regex.Replace(content, pattern, "\"TotalWeighed\": 0,");

            try
            {
                // The array format is tried first. A body that is a JSON object throws
                // JsonSerializationException and falls through to the ResultInfo parse below.
                var v15Results = JsonConvert.DeserializeObject<System.Collections.Generic.List<ResultV15>>(content);
                results.Results = v15Results.Cast<Result>().ToList();

                foreach (Result result in results.Results)
                {
                    // For example, components weighing 12.5 and 7.5 with a Total of 0 give a Total
                    // of 20. A missing component list counts as a sum of 0 and is left alone.
                    if (result.Total == 0 && (result.Components?.Sum(x => x.ActualWeigth) ?? 0) > 0)
                    {
                        result.Total = result.Components.Sum(x => x.ActualWeigth);
                    }

                    // DateTime.ToUniversalTime treats an Unspecified time as local. A time already
                    // marked Utc stays as it is.
                    result.Stop = result.Stop.ToUniversalTime();
                }
            }
            catch (JsonSerializationException)
            {
                // An exception thrown by this parse is not caught here and reaches the caller.
                results = JsonConvert.DeserializeObject<ResultInfo>(content);

                foreach (var result in results.Results)
                {
                    if (result.Total == 0 && (result.Components?.Sum(x => x.ActualWeigth) ?? 0) > 0)
                    {
                        result.Total = result.Components.Sum(x => x.ActualWeigth);
                    }
                }
            }

            return results;
        }

        public Jobs GetAllJobs()
        {
            var response = _scaleProxy.Get(Constants.UriConstants.JobsUri, ConnectionInfo.ContentType);

            if (response.IsSuccessStatusCode)
            {
                // The reply is expected to be a JSON array of job entries.
                return new Jobs(JsonConvert.DeserializeObject<System.Collections.Generic.List<JobAction>>(response.Content));
            }

            Log.Info($"Request to get jobs was unsuccessful, statusCode: ${response.StatusCode}");
            return new Jobs();
        }
        #endregion
    }
}
