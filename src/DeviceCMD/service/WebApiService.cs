/*
 * Wraps the device server's HTTP endpoints as one method per call: each builds an HttpItem for a
 * form-encoded POST, sends it through the shared HttpHelper and parses the reply text with
 * ResponseHelper into a ResponseBase. Calls under /webapi (port list, port upload, power on, power
 * off, press) carry a signed body built by createWebapiSign, which adds the access key, a
 * millisecond timestamp and an MD5 signature from createSign. The other calls post plain form
 * strings. Every request points HttpHelper at usb.cer in the application base directory. Beyond
 * the shared helper and the two credential fields, the instance keeps no state between calls.
 */
using DeviceCMD.common;
using DeviceCMD.domain.response;
using System.Text;

namespace DeviceCMD.service
{
    public class WebApiService
    {
        /// <summary>
        /// One HttpHelper is shared by every request this instance sends.
        /// </summary>
        private HttpHelper httpHelper = new HttpHelper();
        /// <summary>
        /// Sent openly as the accessKey form field of every signed request.
        /// </summary>
        private string ACCESS_KEY = "YOUR_ACCESS_KEY";

        /// <summary>
        /// Never sent itself: createSign appends it only to the text that is hashed, so a receiver
        /// can check a signature only by holding the same value.
        /// </summary>
        private string ACCESS_SECRET = "YOUR_ACCESS_SECRET";
        /// <summary>
        /// Asks the server at serverUrl which ports clientId may use. The signed body carries
        /// clientId, accessKey, timestamp and sign. Only this request sets IsToLower to false on
        /// its HttpItem.
        /// </summary>
        public ResponseBase<List<UserPortResponse>> UserPortList(string serverUrl, string clientId)
        {
            // The path is appended to serverUrl as is, so a serverUrl ending in '/' yields a
            // double slash before webapi.
            string url = string.Format("{0}{1}", serverUrl, "/webapi/client/portlist");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("clientId", clientId);
            string data = createWebapiSign(parms);
            httpItem.Postdata = data;
            httpItem.IsToLower = false;

            // BaseDirectory is the application's folder, so the certificate path does not depend
            // on the current working directory.
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            // GetHtml returns the raw reply text; ResponseHelper turns it into a ResponseBase
            // whose data is typed as a list of UserPortResponse.
            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<List<UserPortResponse>>.GetResponse(resp);
        }

        /// <summary>
        /// Posts an unsigned record of an operation on a port. Only operateName is URL-encoded, and
        /// datenow carries the local date with no time part.
        /// </summary>
        public ResponseBase<string> OperateRecord(string serverUrl, string deviceNumber, string deviceNo, string operateName, string portNo)
        {
            // Unlike the /webapi calls, this relative path has no leading slash, so serverUrl
            // supplies any separating slash.
            string url = string.Format("{0}{1}", serverUrl, "client/record.do");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            string data = string.Format("deviceNumber={0}&deviceNo={1}&operateName={2}&portNo={3}&datenow={4}"
                , deviceNumber, deviceNo, System.Web.HttpUtility.UrlEncode(operateName), portNo, DateTime.Now.ToString("yyyy-MM-dd"));
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp);
        }

        /// <summary>
        /// Sends the password change as a POST whose body includes _method=PUT, the common form
        /// field for asking a server to treat the request as PUT. Both passwords are URL-encoded so
        /// characters such as &amp; or = cannot split the body.
        /// </summary>
        public ResponseBase<object> ChangePSD(string serverUrl, long userId, string oldpsd, string newpsd)
        {
            string url = string.Format("{0}{1}", serverUrl, "users/password/change.do");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            string data = string.Format("id={0}&oldPassword={1}&newPassword={2}&_method={3}"
                , userId, System.Web.HttpUtility.UrlEncode(oldpsd), System.Web.HttpUtility.UrlEncode(newpsd), "PUT");
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<object>.GetResponse(resp);

        }

        /// <summary>
        /// Registers clientId under userId and returns only the data field of the parsed response,
        /// dropping any status it carried. Neither value is URL-encoded.
        /// </summary>
        public string AddClientId(string serverUrl, long userId, string clientId)
        {
            string url = string.Format("{0}{1}", serverUrl, "client/client_add.do");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            string data = string.Format("userId={0}&clientId={1}"
                , userId, clientId);
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp).data;
        }

        /// <summary>
        /// Signed upload of a port for this client. The port number goes under the form key portId,
        /// not portNo as in the power calls.
        /// </summary>
        public ResponseBase<string> LoadPortInfo(string serverUrl, string portNo, string clientId)
        {
            string url = string.Format("{0}{1}", serverUrl, "/webapi/client/upload_port");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("portId", portNo);
            parms.Add("clientId", clientId);
            string data = createWebapiSign(parms);
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp);
        }

        /// <summary>
        /// Posts the encoded password alone, unsigned, and leaves judging the parsed result to the
        /// caller.
        /// </summary>
        public ResponseBase<string> CheckPwd(string serverUrl, string pwd)
        {
            string url = string.Format("{0}{1}", serverUrl, "client/password_check.do");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            string data = "pwd=" + System.Web.HttpUtility.UrlEncode(pwd);
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp);
        }

        /// <summary>
        /// Signed request carrying just portNo, plus accessKey, timestamp and sign, to switch a
        /// port's power on. PowerOff and Press differ only in path.
        /// </summary>
        public ResponseBase<string> PowerOn(string serverUrl, string portNo)
        {
            string url = string.Format("{0}{1}", serverUrl, "/webapi/client/power_on");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("portNo", portNo);
            string data = createWebapiSign(parms);
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp);
        }

        /// <summary>
        /// Same signed body shape as PowerOn, posted to power_off.
        /// </summary>
        public ResponseBase<string> PowerOff(string serverUrl, string portNo)
        {
            string url = string.Format("{0}{1}", serverUrl, "/webapi/client/power_off");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("portNo", portNo);
            string data = createWebapiSign(parms);
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp);
        }

        /// <summary>
        /// Turns parms into the signed form body and mutates the caller's dictionary. accessKey and
        /// timestamp are added first so the signature covers them; sign is added after hashing so
        /// it never covers itself. Adding a key that is already present makes Dictionary.Add throw,
        /// so a dictionary can be signed only once and must not arrive holding accessKey, timestamp
        /// or sign.
        /// </summary>
        private string createWebapiSign(Dictionary<string, string> parms)
        {
            parms.Add("accessKey", ACCESS_KEY);

            // Milliseconds since the Unix epoch, taken fresh for every request.
            string timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
            parms.Add("timestamp", timestamp);

            string sign = createSign(parms);

            parms.Add("sign", sign);

            // The body follows the dictionary's enumeration order, not the sorted order createSign
            // hashes, so the order of pairs in the body does not change the signature.
            StringBuilder stringBuilder = new StringBuilder();
            bool first = true;
            foreach (var kv in parms)
            {
                // first suppresses the separator before the first pair, so n pairs are joined by
                // n-1 ampersands.
                if (first)
                {
                    first = false;
                }
                else
                {
                    stringBuilder.Append("&");
                }
                stringBuilder.Append(kv.Key).Append("=").Append(kv.Value);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Builds key=value pairs over all keys in sorted order joined with &amp;, then appends
        /// &amp;accessSecret=&lt;secret&gt; last regardless of sort and returns the upper-cased MD5
        /// from MD5Encrypt. Example with portNo=3, accessKey=K, timestamp=T: keys sort to
        /// accessKey, portNo, timestamp, so the hashed text is
        /// accessKey=K&amp;portNo=3&amp;timestamp=T&amp;accessSecret=S.
        /// </summary>
        private string createSign(Dictionary<string, string> keyValuePairs)
        {
            List<string> sortedKeys = new List<string>(keyValuePairs.Keys);
            // List.Sort uses the default string comparer, which is culture-sensitive rather than
            // ordinal; the signer and the checker must order keys the same way for signatures to
            // match.
            sortedKeys.Sort();

            bool first = true;
            StringBuilder sbParams = new StringBuilder();
            foreach (var item in sortedKeys)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sbParams.Append("&");
                }

                sbParams.Append(item).Append("=");
                string vs = keyValuePairs[item];
                string valueStr = "";
                // A null value is hashed as an empty string, so key= still appears in the signed
                // text.
                if (vs != null)
                {
                    valueStr = vs;
                }
                sbParams.Append(valueStr);
            }
            sbParams.Append("&").Append("accessSecret").Append("=").Append(ACCESS_SECRET);

            // ToUpper makes the hex digest upper case, whatever case MD5Encrypt returns.
            return MD5Encrypt.Encrypt(sbParams.ToString()).ToUpper();
        }


        /// <summary>
        /// Signed request with portNo sent to the press path; same body shape as PowerOn.
        /// </summary>
        public ResponseBase<string> Press(string serverUrl, string portNo)
        {
            string url = string.Format("{0}{1}", serverUrl, "/webapi/client/press");
            HttpItem httpItem = new HttpItem();
            httpItem.URL = url;
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.Method = "POST";

            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("portNo", portNo);
            string data = createWebapiSign(parms);
            httpItem.Postdata = data;
            httpItem.CerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.cer");

            string resp = httpHelper.GetHtml(httpItem);
            return ResponseHelper<string>.GetResponse(resp);

        }
    }
}
