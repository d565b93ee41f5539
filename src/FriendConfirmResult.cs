/*
 * Outcomes of confirming a friend request. Values are fixed, so reordering members keeps their
 * numbers.
 */
using UnityEngine;

public enum FriendConfirmResult
{
    UnknownFailure      = 0,

    RequestNotFound     = 1,
    FriendsFullSelf     = 2,
    FriendsFullOther    = 3,

    ConfirmSuccess      = 4
}
