/*
 * Contracts for collections that are read through a count and enumeration; the server meetings one
 * also takes meetings and copies them to an array.
 */
using System.Collections;
using GalvoTia.Interfaces.Items;

namespace GalvoTia.Interfaces.Collections
{
    public interface IBaseMeetingsCollection
    {
        int Count { get; }
    }

    public interface IServerMeetingsCollection : IBaseMeetingsCollection, IEnumerable
    {
        void Add(IBaseMeeting meeting);

        object[] ToArray();
    }

    public interface IMeetingTimeSlotsCollection : IEnumerable
    {
        int Count { get; }
    }
}
