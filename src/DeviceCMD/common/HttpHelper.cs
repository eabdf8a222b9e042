using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace DeviceCMD.common
{
    /// <summary>
    ///     Sends a request and returns the body of the reply.
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// The reply's body, lower-cased where IsToLower is set. Where the request fails, the
        /// failure's message is returned in its place.
        /// </summary>
        public string GetHtml(HttpItem item)
        {
            try
            {
                using HttpClientHandler handler = new HttpClientHandler();
                // A hub answers with its own self-signed certificate, which is accepted as it is.
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
                if (File.Exists(item.CerPath))
                {
                    handler.ClientCertificates.Add(X509CertificateLoader.LoadCertificateFromFile(item.CerPath));
                }
                using HttpClient client = new HttpClient(handler);
                using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(item.Method), item.URL);
                if (item.Postdata != null)
                {
                    request.Content = new StringContent(item.Postdata, Encoding.UTF8, item.ContentType);
                }
                using HttpResponseMessage response = client.Send(request);
                using StreamReader reader = new StreamReader(response.Content.ReadAsStream());
                string html = reader.ReadToEnd();
                return item.IsToLower ? html.ToLower() : html;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }

    /// <summary>
    ///     A request for HttpHelper.
    /// </summary>
    public class HttpItem
    {
        public string URL { get; set; }
        public string Method { get; set; } = "GET";
        public string ContentType { get; set; }
        public string Postdata { get; set; }
        public bool IsToLower { get; set; }
        /// <summary>
        /// A certificate that the request presents, where the file exists.
        /// </summary>
        public string CerPath { get; set; }
    }

    /// <summary>
    ///     Request method
    /// </summary>
    public enum EnumRequestMethod
    {
        GET,
        POST
    }

    /// <summary>
    /// How post data is given. Members have no explicit values, so String is 0, Byte is 1 and
    /// FilePath is 2.
    /// </summary>
    public enum PostDataType
    {
        String,
        Byte,
        FilePath
    }

    /// <summary>
    ///     Cookie return type
    /// </summary>
    public enum ResultCookieType
    {
        /// <summary>
        ///     String
        /// </summary>
        String,
        /// <summary>
        ///     Cookie collection
        /// </summary>
        CookieCollection
    }

    /// <summary>
    ///     Return type
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        ///     String
        /// </summary>
        String,
        /// <summary>
        ///     Byte array
        /// </summary>
        Byte
    }
}
