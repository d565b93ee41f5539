/*
 * Outcomes of sending a friend request. Numbers are explicit, so a stored or compared value stays
 * valid if members are reordered.
 */
using UnityEngine;

public enum FriendRequestResult
{
    UnknownFailure      = 0,

    AlreadyFriends      = 1,
    AlreadyRequested    = 2,

    RequestsFullOther   = 3,
    FriendsFullSelf     = 4,
    FriendsFullOther    = 5,

    RequestSuccess      = 6,
    CounterRequest      = 7
}
