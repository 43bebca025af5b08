/*
 * Minimal contracts for items; ITimeSlot declares no members, so any class can implement it.
 */
using GalvoTia.BasicElements.Collections;

namespace GalvoTia.Interfaces.Items
{
    public interface ITimeSlot
    {
    }

    public interface IEmailAddress
    {
        string Address { get; }
    }

    public interface IContact
    {
        EmailAddressesCollection EmailAddresses { get; }
    }

    public interface IBaseMeeting
    {
        string Id { get; }
    }
}
