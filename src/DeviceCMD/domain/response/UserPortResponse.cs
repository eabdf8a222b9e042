namespace DeviceCMD.domain.response
{
    /// <summary>
    /// A hub's port that the client may use. powerFlag 1 is on.
    /// </summary>
    public class UserPortResponse : BaseResponse
    {
        public int portId { get; set; }
        public string portAddress { get; set; }
        public int powerFlag { get; set; }
    }
}
