namespace GalvoTia.WSA
{
    /// <summary>
    /// Key names inside the UFB server's fb_info reply.
    /// </summary>
    internal class WSATokensDelimiters
    {
        public const string RETURNED_FROM_SERVER_ISBUSY = "isbusy";
        public const string RETURNED_FROM_SERVER_MINUTES_UNTIL_CHANGE = "minutes_until_change";
    }
}
