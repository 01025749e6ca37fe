/*
 * Makes WebClient request and transparently decompress gzip or deflate responses by enabling
 * automatic decompression on each HTTP request it creates.
 */
using System.Net;

namespace AlbeLix.Components.Net
{
    public class WebClientGzip : WebClient
    {
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var request = base.GetWebRequest(address) as HttpWebRequest;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return request;
        }
    }
}
