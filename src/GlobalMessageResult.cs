/*
 * Outcomes of sending a global message, split into connection failures, message problems and
 * success. Values are explicit and stable.
 */
using UnityEngine;

public enum GlobalMessageResult
{
    Unknown             = 0,

    Timeout             = 1,
    ConnectionFailed    = 2,
    AuthenticationFailed= 3,

    NoMessage           = 4,
    NoSender            = 5,
    NoGems              = 6,

    Success             = 7,
}
