/*
 * The outcome of one proxy call: an HTTP status and the body text.
 */
using System.Net;

namespace RENNEDOR.Vision.Driver.Model
{
    public class ScaleProxyResponse
    {
        #region "Properties"

        public HttpStatusCode? StatusCode { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// True for codes from 200 up to 399, so 204 and 302 count as success while 400 and a
        /// missing code do not. The proxy reports every failure it catches as 404 or 400, so
        /// failures read false here.
        /// </summary>
        public bool IsSuccessStatusCode
        {
            get
            {
                if (!StatusCode.HasValue)
                {
                    return false;
                }

                var statusCode = (int) StatusCode;
                return statusCode >= (int) HttpStatusCode.OK && statusCode < (int) HttpStatusCode.BadRequest;
            }
        }
        #endregion

        #region "Constructors/Destructor"

        public ScaleProxyResponse(HttpStatusCode statusCode, string content)
        {
            StatusCode = statusCode;
            Content = content;
        }

        #endregion
    }
}
