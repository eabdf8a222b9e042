/*
 * Base shape for response records: a numeric id, a deletion flag and a keyword.
 */
using Newtonsoft.Json;

namespace DeviceCMD.domain.response
{

    public class BaseResponse
    {
        public long id { get; set; }
        public int isDeleted { get; set; }
        public String keyWord { get; set; }
    }
}
