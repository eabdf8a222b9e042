namespace DeviceCMD.domain.response
{
    /// <summary>
    /// A reply of a hub's web API. code is "success" where the call succeeded.
    /// </summary>
    public class ResponseBase<T>
    {
        public string code { get; set; }
        public string msg { get; set; }
        public T data { get; set; }
    }
}
