namespace GalvoTia.WSA
{
    /// <summary>
    /// Error codes of the UFB availability server's replies.
    /// </summary>
    internal enum UfbErrorCodes
    {
        /// <summary>
        /// JsonClient's own code for a reply missing the expected fields.
        /// </summary>
        WscFault = -456
    }
}
