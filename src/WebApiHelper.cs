using System.Net;
using System.Text;

namespace CommonAccess
{
    public static class WebApiHelper
    {
        /// <summary>
        /// POSTs the HL7 message text to url and gives back the reply's body.
        /// </summary>
        public static string HttpApiHL7(string url, string message)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "text/plain; charset=utf-8";
                return client.UploadString(url, message);
            }
        }
    }
}
