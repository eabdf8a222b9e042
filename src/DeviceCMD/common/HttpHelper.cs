namespace DeviceCMD.common
{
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
