using DeviceCMD.domain.response;
using Newtonsoft.Json;

namespace DeviceCMD.common
{
    public class ResponseHelper<T>
    {
        /// <summary>
        /// Reads a web API reply. A reply that is not such JSON gives code "error" with the reply
        /// as msg, so that a caller can read code.
        /// </summary>
        public static ResponseBase<T> GetResponse(string resp)
        {
            ResponseBase<T> response = null;
            try
            {
                response = JsonConvert.DeserializeObject<ResponseBase<T>>(resp);
            }
            catch (JsonException)
            {
            }
            return response ?? new ResponseBase<T> { code = "error", msg = resp };
        }
    }
}
