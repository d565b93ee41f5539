/*
 * Names a block's direction: None and Center, then the four sides. END_OF_ENUM equals 6, the
 * number of real entries.
 */
using UnityEngine;

public enum BlockDirection
{
    None,
	Center,
	Up,
    Right,
    Down,
    Left,
	END_OF_ENUM
}
