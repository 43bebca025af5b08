namespace GalvoTia.WSA
{
    /// <summary>
    /// A user's availability as the UFB server reports it.
    /// </summary>
    public enum eFreeBusyStatus
    {
        Free,
        Busy
    }
}
