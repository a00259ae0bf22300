/*
 * Shared constants: the accepted MIME types, the endpoint names that the proxy appends to the base
 * URL, the titles used on the result and recipe models, and two timings in milliseconds.
 */
using Newtonsoft.Json;

namespace RENNEDOR.Vision.Driver.Constants
{
    public class UriConstants
    {
        public static class ApplicationSupportedFormats
        {
            public const string JsonMime = "application/json";
            public const string XmlMime = "application/xml";
            public const string HtmlMime = "text/html";
        }

        public const string JobsUri = "Jobs";
        public const string DeleteUri = "DeleteJob";
        public const string DeleteResultUri = "DeleteResult";
        public const string StatusUri = "Status";
        public const string ResultsUri = "Results";
    }

    public class JsonConstants
    {
        public const string Result = "Result";
        public const string Recipe = "Recipe";
        public const string Component = "Comp";
    }

    public static class Constants
    {
        /// <summary>
        /// Milliseconds that SendJob and DeleteJob sleep before posting.
        /// </summary>
        public const int SendJobSyncDelay = 100;

        /// <summary>
        /// Request timeout in milliseconds for every proxy call.
        /// </summary>
        public const int DefaultTimeout = 3000;
    }
}
