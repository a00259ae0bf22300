/*
 * Holds the scale's address and the requested MIME type, checks both, and builds the base URL that
 * every request is sent to. The constructor only rejects null or empty text. The deeper checks run
 * in IsValid, which the scale driver calls before it uses BaseUrl.
 */
using System;

namespace RENNEDOR.Vision.Driver
{
    public class ConnectionInfo
    {
        #region "Member Vars/Props"

        private string IpAddress { get; }

        /// <summary>
        /// Built again on each read. It is null unless IsValid passes, so callers should check
        /// IsValid first.
        /// </summary>
        public string BaseUrl => GetBaseUrl();

        public string ContentType { get; }

        #endregion

        /// <summary>
        /// An empty string also throws ArgumentNullException, not ArgumentException.
        /// </summary>
        public ConnectionInfo(string ipAddress, string contentType)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                throw new ArgumentNullException(nameof(ipAddress));
            }

            if (string.IsNullOrEmpty(contentType))
            {
                throw new ArgumentNullException(nameof(contentType));
            }

            IpAddress = ipAddress;
            ContentType = contentType;
        }

        public bool IsValid()
        {
            return IsValidTcpAddress() && IsValidContentType();
        }

        private bool IsValidContentType()
        {
            return ContentType == Constants.UriConstants.ApplicationSupportedFormats.JsonMime ||
                   ContentType == Constants.UriConstants.ApplicationSupportedFormats.HtmlMime ||
                   ContentType == Constants.UriConstants.ApplicationSupportedFormats.XmlMime;
        }

        /// <summary>
        /// Each of the four dot-separated parts must read back unchanged as an int from 0 to 255.
        /// For example, "01" parses to 1, whose text is one character against two, so it fails.
        /// "+5", "-0" and " 7" fail the same way.
        /// </summary>
        private bool IsValidIpAddressv4(string ipAddress)
        {
            var items = ipAddress.Split('.');

            if(items.Length != 4)
            {
                return false;
            }

            foreach (var item in items)
            {
                if (!int.TryParse(item, out var number))
                {
                    return false;
                }

                if (number.ToString().Length != item.Length || number < 0 ||
                    number > 255)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsValidTcpAddress()
        {
            var items = IpAddress.Split(':');
            var isValidIp = IsValidIpAddressv4(items[0]);
            var isValidPort = true;

            if (items.Length > 1 && int.TryParse(items[1], out int port))
            {
                isValidPort = port > 0 && port <= 65535;
            }

            return isValidIp && isValidPort;
        }

        private string GetBaseUrl()
        {
            if(!IsValid())
            {
                return null;
            }

            return $"http://{IpAddress}/";
        }
    }
}
