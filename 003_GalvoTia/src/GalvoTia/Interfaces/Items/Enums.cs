namespace GalvoTia.Interfaces.Items
{
    /// <summary>
    /// New comes first, so a meeting with no status is New.
    /// </summary>
    public enum eMeetingStatus
    {
        New,
        Proposed,
        Confirmed,
        Canceled
    }

    public enum eMeetingTimeSlotStatus
    {
        Unknown,
        Available,
        Tentative,
        Busy,
        Recommended,
        Interested,
        Proposed
    }

    public enum eAuthorizationLevel
    {
        None,
        Uninitialized,
        Regular,
        Authorized,
        Organizer
    }

    public enum eEmailAddressType
    {
        Business
    }
}
