/*
 * Contract for a door whose locked flag can be set and read.
 */
using UnityEngine;

public interface IDoor
{
    void SetIsLocked(bool newValue);
    bool GetIsLocked();
}
