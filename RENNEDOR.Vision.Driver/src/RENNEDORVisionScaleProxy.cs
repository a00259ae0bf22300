/*
 * Thin HTTP client that sends GET and POST requests to the scale with HttpWebRequest. It joins
 * each endpoint name onto the base address and applies a 3000 ms timeout. A reply is accepted only
 * when its content type starts with the JSON MIME type. Every exception, including the non-JSON
 * check and the WebException that HttpWebRequest raises for error status codes, is caught and
 * logged. The caller then gets a ScaleProxyResponse with 404 or 400 and a null Content instead of
 * an exception.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using RENNEDOR.Vision.Driver.Exceptions;
using RENNEDOR.Vision.Driver.Model;
using log4net;
using System.IO;

namespace RENNEDOR.Vision.Driver
{
    public class RENNEDORVisionScaleProxy
    {
        #region "Member Vars/Props"

        private static readonly ILog Log = LogManager.GetLogger(typeof(RENNEDORVisionScaleProxy));
        private const int DefaultTimeout = Constants.Constants.DefaultTimeout;
        private const string DefaultContentType = Constants.UriConstants.ApplicationSupportedFormats.JsonMime;

        private readonly string _baseAddress;

        #endregion

        #region "Constructors/Destructor"

        public RENNEDORVisionScaleProxy(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Uses the JSON MIME type as the request content type.
        /// </summary>
        public ScaleProxyResponse Get(string requestUri)
        {
            return Get(requestUri, DefaultContentType);
        }

        public ScaleProxyResponse Get(string requestUri, string contentType)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(Combine(requestUri));
                request.Method = "GET";
                request.ContentType = contentType;
                request.Timeout = DefaultTimeout;

                var response = request.GetResponse();

                // ScaleModeNotSupportedException is thrown inside the try, so the catch below
                // turns it into a 400 response and logs its message. It never reaches the caller.
                if (!response.ContentType.StartsWith(DefaultContentType))
                {
                    throw new ScaleModeNotSupportedException();
                }

                using (var responseStream = response.GetResponseStream())
                {
                    var reader = new StreamReader(responseStream ?? throw new InvalidOperationException());
                    return new ScaleProxyResponse(((HttpWebResponse)response).StatusCode, reader.ReadToEnd());
                }
            }
            catch (AggregateException ex)
            {
                Log.Warn(ex.Message, ex);
                // Get reports an AggregateException as 404. Other failures become 400.
                return new ScaleProxyResponse(HttpStatusCode.NotFound, null);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                return new ScaleProxyResponse(HttpStatusCode.BadRequest, null);
            }
        }

        public ScaleProxyResponse Post(string requestUri, string content, Encoding contentEncoding, string contentType)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(Combine(requestUri));
                request.Method = "POST";
                request.ContentType = contentType;
                request.Timeout = DefaultTimeout;

                // The request stream is obtained through the async Begin/End pair and awaited with
                // .Result. Failures at this step therefore arrive wrapped in an
                // AggregateException, which is caught below.
                using (var requestStream = Task.Factory.FromAsync(request.BeginGetRequestStream, request.EndGetRequestStream, null).Result)
                {
                    // Encoded with the caller's encoding. The driver always passes UTF-8.
                    var data = contentEncoding.GetBytes(content);
                    requestStream.Write(data, 0, data.Length);
                }

                var response = request.GetResponse();

                // The same JSON-only reply check as in Get.
                if (!response.ContentType.StartsWith(DefaultContentType))
                {
                    throw new ScaleModeNotSupportedException();
                }

                using (var responseStream = response.GetResponseStream())
                {
                    var reader = new StreamReader(responseStream ?? throw new InvalidOperationException());
                    return new ScaleProxyResponse(((HttpWebResponse)response).StatusCode, reader.ReadToEnd());
                }
            }
            catch (AggregateException ex)
            {
                Log.Warn(ex.Message, ex);
                // Unlike Get, Post reports an AggregateException as 400.
                return new ScaleProxyResponse(HttpStatusCode.BadRequest, null);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                return new ScaleProxyResponse(HttpStatusCode.BadRequest, null);
            }
        }

        private string Combine(string path)
        {
            var uriBuilder = new UriBuilder(new Uri(_baseAddress));

            uriBuilder.Path += path;
            return uriBuilder.Uri.ToString();
        }

        #endregion
    }
}
