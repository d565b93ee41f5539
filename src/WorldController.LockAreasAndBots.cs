/*
 * Draws and removes the outline around a small lock's protected area, saves and loads the world,
 * switches renderers of whole block layers on or off, and drives tutorial bots, quest NPCs and AI
 * enemy effects for WorldController. ActivateLockEffectiveArea looks at each tile of a lock's area
 * and which of its eight neighbours also belong to the area, turns that into a set of border piece
 * flags, and calls LockEffectiveAreaInstantiate once per piece under a parent object made for that
 * tile. Those parents are kept in locksEffectiveAreaGameObjects, where DeactivateLockEffectiveArea
 * finds and destroys them. Tutorial bots are placed into blockGameObjects and
 * blockSpriteTransforms by InstantiateTutorialBot, and ActivateTutorialBot and
 * ChangeTutorialBotDirection find them again there. A turn is passed along through the direction
 * stored in the bot's TutorialBotData. SaveWorld writes both an XML copy and an LZMA-compressed
 * BSON copy of the world, and LoadWorld reads either Redis or the XML file.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine.UI;

public partial class WorldController : MonoBehaviour
{
    /// <summary>
    /// Activates lock effective area.
    /// </summary>
    /// <param name="mapPoint">Map point.</param>
    public void ActivateLockEffectiveArea(BasicTypes.Vector2i mapPoint)
    {
        // only lock small is handled
        if (ConfigData.IsBlockLockSmall(world.GetBlockType(mapPoint)) == true)
        {
            // The world item at the clicked tile is read through the "as" cast, so any item that
            // does not implement ILockSmall gives null and nothing is drawn at all.
            ILockSmall iLockSmall = world.worldItemsData[mapPoint.x][mapPoint.y] as ILockSmall;
            if (iLockSmall != null)
            {
                // isOpen only chooses the sprite colour later on: when true, every piece gets its
                // green sprite in LockEffectiveAreaInstantiate, and when false it keeps the
                // prefab's own sprite.
                bool isOpen = iLockSmall.GetIsOpen();
                // check if player has access rights to open the lock
                if (isOpen == false && StaticPlayer.playerData != null && iLockSmall.DoesPlayerHaveAccessToLock(StaticPlayer.playerData.playerId) == true)
                {
                    // The local player's access rights change only how the border looks for this
                    // client; the lock object's own open state is never written here.
                    isOpen = true;
                }

                // Each entry is one tile of the protected area. Every neighbour test below is a
                // linear Contains over this list, so the cost grows with the square of the area
                // size.
                List<BasicTypes.Vector2i> lockMapPoints = iLockSmall.GetLockMapPoints();
                // One flag per LockEffectiveAreaType, indexed by the enum's numeric value. Every
                // value used as an index below must stay under 44. The array is shared by all
                // tiles and cleared at the end of each pass of the loop.
                bool[] lockEffectiveAreaActivateFlags = new bool[44];

                // A single probe point is reused for every neighbour test. Each test sets both x
                // and y first, so a value left over from the previous probe never leaks into the
                // next one.
                BasicTypes.Vector2i mapPointNeighbour = new BasicTypes.Vector2i(0, 0);
                // Each tile is classified on its own: four corner sections and then four edge
                // sections set flags, and only after that are the pieces for this one tile
                // created. Every tile of the area goes through all eight sections.
                for (int i = 0; i < lockMapPoints.Count; i++)
                {
                    // TOP-RIGHT
                    mapPointNeighbour.x = lockMapPoints[i].x;
                    // Corner test for the top-right. If neither top nor right is in the area, the
                    // tile is an outward corner and gets CornerIn. If both are in but the
                    // top-right diagonal is not, the area bends inward there and the tile gets
                    // CornerOut. For example, a lone tile at (5,5) finds (5,6) and (6,5) missing,
                    // so it gets CornerInRightTop, and it likewise gets the other three CornerIn
                    // flags.
                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x + 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == false)
                        {
                            lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerInRightTop] = true;
                        }
                    }
                    else
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x + 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            mapPointNeighbour.x = lockMapPoints[i].x + 1;
                            mapPointNeighbour.y = lockMapPoints[i].y + 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == false)
                            {
                                // Example: area {(5,5),(6,5),(5,6)}. For (5,5), the top (5,6) and
                                // the right (6,5) are both in the area while (6,6) is not, so this
                                // inner notch gets the CornerOut piece.
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerOutRightTop] = true;
                            }
                        }
                    }

                    // RIGHT-BOTTOM
                    mapPointNeighbour.x = lockMapPoints[i].x;
                    // Same corner test for the lower-right: the bottom neighbour, the right
                    // neighbour and the bottom-right diagonal take the places of top, right and
                    // top-right.
                    mapPointNeighbour.y = lockMapPoints[i].y - 1;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x + 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == false)
                        {
                            lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerInRightBottom] = true;
                        }
                    }
                    else
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x + 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            mapPointNeighbour.x = lockMapPoints[i].x + 1;
                            mapPointNeighbour.y = lockMapPoints[i].y - 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == false)
                            {
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerOutRightBottom] = true;
                            }
                        }
                    }

                    // BOTTOM-LEFT
                    mapPointNeighbour.x = lockMapPoints[i].x;
                    // Same corner test for the lower-left, using the bottom neighbour, the left
                    // neighbour and the bottom-left diagonal.
                    mapPointNeighbour.y = lockMapPoints[i].y - 1;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x - 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == false)
                        {
                            lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerInLeftBottom] = true;
                        }
                    }
                    else
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x - 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            mapPointNeighbour.x = lockMapPoints[i].x - 1;
                            mapPointNeighbour.y = lockMapPoints[i].y - 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == false)
                            {
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerOutLeftBottom] = true;
                            }
                        }
                    }

                    // LEFT-TOP
                    mapPointNeighbour.x = lockMapPoints[i].x;
                    // Same corner test for the upper-left, using the top neighbour, the left
                    // neighbour and the top-left diagonal. This is the last of the four corner
                    // sections.
                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x - 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == false)
                        {
                            lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerInLeftTop] = true;
                        }
                    }
                    else
                    {
                        mapPointNeighbour.x = lockMapPoints[i].x - 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            mapPointNeighbour.x = lockMapPoints[i].x - 1;
                            mapPointNeighbour.y = lockMapPoints[i].y + 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == false)
                            {
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBordersCornerOutLeftTop] = true;
                            }
                        }
                    }                    

                    // mapPoint: TOP
                    mapPointNeighbour.x = lockMapPoints[i].x;
                    // Edge test for the top side, entered only when the tile above is outside the
                    // area. The branch picks one piece size from the side neighbours: both left
                    // and right in gives 28, 30 or 32, depending on how many of the two upper
                    // diagonals are in. Only one side in gives 25 or 27, depending on that side's
                    // upper diagonal. No side in gives 22.
                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        // mapPoint: TOP - RIGHT
                        mapPointNeighbour.x = lockMapPoints[i].x + 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            // mapPoint: TOP - RIGHT - LEFT
                            mapPointNeighbour.x = lockMapPoints[i].x - 1;
                            mapPointNeighbour.y = lockMapPoints[i].y;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: TOP - RIGHT - LEFT - TOPRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    // mapPoint: TOP - RIGHT - LEFT - TOPRIGHT - TOPLEFT
                                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        // Both sides and both upper diagonals are in the area, so
                                        // the top edge runs straight through this tile and the 28
                                        // piece is used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders28Top] = true;
                                    }
                                    else
                                    {
                                        // The top-left diagonal is missing while the top-right one
                                        // is present, so the TopLeft variant of the 30 piece is
                                        // chosen.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30TopLeft] = true;
                                    }
                                }
                                else
                                {
                                    // mapPoint: TOP - RIGHT - LEFT - TOPLEFT
                                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        // Here only the top-left diagonal is present. The flag is
                                        // the TopRight variant, matching the side whose diagonal
                                        // is missing.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30TopRight] = true;
                                    }
                                    else
                                    {
                                        // Neither upper diagonal is in the area, which leaves the
                                        // 32 piece with no variant.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders32Top] = true;
                                    }
                                }
                            }
                            else
                            {
                                // mapPoint: TOP - RIGHT - TOPRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    // Right side in, left side out, top-right diagonal in: the 25
                                    // piece with its TopRight offset.
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25TopRight] = true;
                                }
                                else
                                {
                                    // Example: area {(5,5),(6,5)}. For (5,5) the top is missing,
                                    // (6,5) is in, (4,5) is out and (6,6) is out, so this flag is
                                    // set. The same tile also gets 27BottomRight, 22Left,
                                    // CornerInLeftBottom and CornerInLeftTop.
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27TopRight] = true;
                                }
                            }
                        }
                        else
                        {
                            // mapPoint: TOP - LEFT
                            mapPointNeighbour.x = lockMapPoints[i].x - 1;
                            mapPointNeighbour.y = lockMapPoints[i].y;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: TOP - LEFT - TOPLEFT
                                mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    // Left side in, right side out, top-left diagonal in: the 25
                                    // piece with its TopLeft offset.
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25TopLeft] = true;
                                }
                                else
                                {
                                    // Left side in but the top-left diagonal is missing, so the 27
                                    // piece is used.
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27TopLeft] = true;
                                }
                            }
                            else
                            {
                                // Neither side neighbour is in the area, as for a one-tile-wide
                                // column or a lone tile, so the top edge gets the 22 piece.
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders22Top] = true;
                            }
                        }
                    }

                    // mapPoint: RIGHT
                    mapPointNeighbour.x = lockMapPoints[i].x + 1;
                    // Edge test for the right side, the top tree turned a quarter turn: bottom and
                    // top play the part of right and left, and the two diagonals on the right play
                    // the part of the upper ones. It is entered only when the tile to the right is
                    // outside the area.
                    mapPointNeighbour.y = lockMapPoints[i].y;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        // mapPoint: RIGHT - BOTTOM
                        mapPointNeighbour.x = lockMapPoints[i].x;
                        mapPointNeighbour.y = lockMapPoints[i].y - 1;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            // mapPoint: RIGHT - BOTTOM - TOP
                            mapPointNeighbour.x = lockMapPoints[i].x;
                            mapPointNeighbour.y = lockMapPoints[i].y + 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: RIGHT - BOTTOM - TOP - BOTTOMRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    // mapPoint: RIGHT - BOTTOM - TOP - BOTTOMRIGHT - TOPRIGHT
                                    mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        // Top, bottom and both right-hand diagonals are in the
                                        // area, so the right edge runs straight and the 28 piece
                                        // is used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders28Right] = true;
                                    }
                                    else
                                    {
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30RightTop] = true;
                                    }
                                }
                                else
                                {
                                    // mapPoint: RIGHT - BOTTOM - TOP - TOPRIGHT
                                    mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        // Only the top-right diagonal is present; the flag carries
                                        // the RightBottom name, in the same pattern as the top
                                        // edge.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30RightBottom] = true;
                                    }
                                    else
                                    {
                                        // Neither right-hand diagonal is in the area, so the 32
                                        // piece is used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders32Right] = true;
                                    }
                                }
                            }
                            else
                            {
                                // mapPoint: RIGHT - BOTTOM - BOTTOMRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25RightBottom] = true;
                                }
                                else
                                {
                                    // Bottom in, top out, bottom-right diagonal missing: the 27
                                    // piece with its RightBottom offset.
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27RightBottom] = true;
                                }
                            }
                        }
                        else
                        {
                            // mapPoint: RIGHT - TOP
                            mapPointNeighbour.x = lockMapPoints[i].x;
                            mapPointNeighbour.y = lockMapPoints[i].y + 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: RIGHT - TOP - TOPRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25RightTop] = true;
                                }
                                else
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27RightTop] = true;
                                }
                            }
                            else
                            {
                                // Neither the top nor the bottom neighbour is in the area, so the
                                // right edge gets the 22 piece.
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders22Right] = true;
                            }
                        }
                    }

                    // mapPoint: BOTTOM
                    mapPointNeighbour.x = lockMapPoints[i].x;
                    // Edge test for the bottom side. It mirrors the top tree, with the lower
                    // diagonals in place of the upper ones, and is entered only when the tile
                    // below is outside the area.
                    mapPointNeighbour.y = lockMapPoints[i].y - 1;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        // mapPoint: BOTTOM - RIGHT
                        mapPointNeighbour.x = lockMapPoints[i].x + 1;
                        mapPointNeighbour.y = lockMapPoints[i].y;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            // mapPoint: BOTTOM - RIGHT - LEFT
                            mapPointNeighbour.x = lockMapPoints[i].x - 1;
                            mapPointNeighbour.y = lockMapPoints[i].y;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: BOTTOM - RIGHT - LEFT - BOTTOMRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    // mapPoint: BOTTOM - RIGHT - LEFT - BOTTOMRIGHT - BOTTOMLEFT
                                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        // Both sides and both lower diagonals are in the area, so
                                        // the bottom edge runs straight and the 28 piece is used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders28Bottom] = true;
                                    }
                                    else
                                    {
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30BottomLeft] = true;
                                    }
                                }
                                else
                                {
                                    // mapPoint: BOTTOM - RIGHT - LEFT - BOTTOMLEFT
                                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30BottomRight] = true;
                                    }
                                    else
                                    {
                                        // Neither lower diagonal is in the area, so the 32 piece
                                        // is used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders32Bottom] = true;
                                    }
                                }
                            }
                            else
                            {
                                // mapPoint: BOTTOM - RIGHT - BOTTOMRIGHT
                                mapPointNeighbour.x = lockMapPoints[i].x + 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25BottomRight] = true;
                                }
                                else
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27BottomRight] = true;
                                }
                            }
                        }
                        else
                        {
                            // mapPoint: BOTTOM - LEFT
                            mapPointNeighbour.x = lockMapPoints[i].x - 1;
                            mapPointNeighbour.y = lockMapPoints[i].y;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: BOTTOM - LEFT - BOTTOMLEFT
                                mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25BottomLeft] = true;
                                }
                                else
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27BottomLeft] = true;
                                }
                            }
                            else
                            {
                                // Neither side neighbour is in the area, so the bottom edge gets
                                // the 22 piece.
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders22Bottom] = true;
                            }
                        }
                    }

                    // mapPoint: LEFT
                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                    // Edge test for the left side. It mirrors the right tree, using the left-hand
                    // diagonals, and is entered only when the tile to the left is outside the
                    // area.
                    mapPointNeighbour.y = lockMapPoints[i].y;
                    if (lockMapPoints.Contains(mapPointNeighbour) == false)
                    {
                        // mapPoint: LEFT - BOTTOM
                        mapPointNeighbour.x = lockMapPoints[i].x;
                        mapPointNeighbour.y = lockMapPoints[i].y - 1;
                        if (lockMapPoints.Contains(mapPointNeighbour) == true)
                        {
                            // mapPoint: LEFT - BOTTOM - TOP
                            mapPointNeighbour.x = lockMapPoints[i].x;
                            mapPointNeighbour.y = lockMapPoints[i].y + 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: LEFT - BOTTOM - TOP - LEFTBOTTOM
                                mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    // mapPoint: LEFT - BOTTOM - TOP - LEFTBOTTOM - LEFTTOP
                                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        // Top, bottom and both left-hand diagonals are in the
                                        // area, so the left edge runs straight and the 28 piece is
                                        // used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders28Left] = true;
                                    }
                                    else
                                    {
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30LeftTop] = true;
                                    }
                                }
                                else
                                {
                                    // mapPoint: LEFT - BOTTOM - TOP - LEFTTOP
                                    mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                    mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                    if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                    {
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders30LeftBottom] = true;
                                    }
                                    else
                                    {
                                        // Neither left-hand diagonal is in the area, so the 32
                                        // piece is used.
                                        lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders32Left] = true;
                                    }
                                }
                            }
                            else
                            {
                                // mapPoint: LEFT - BOTTOM - LEFTBOTTOM
                                mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                mapPointNeighbour.y = lockMapPoints[i].y - 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25LeftBottom] = true;
                                }
                                else
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27LeftBottom] = true;
                                }
                            }
                        }
                        else
                        {
                            // mapPoint: LEFT - TOP
                            mapPointNeighbour.x = lockMapPoints[i].x;
                            mapPointNeighbour.y = lockMapPoints[i].y + 1;
                            if (lockMapPoints.Contains(mapPointNeighbour) == true)
                            {
                                // mapPoint: LEFT - TOP - LEFTTOP
                                mapPointNeighbour.x = lockMapPoints[i].x - 1;
                                mapPointNeighbour.y = lockMapPoints[i].y + 1;
                                if (lockMapPoints.Contains(mapPointNeighbour) == true)
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders25LeftTop] = true;
                                }
                                else
                                {
                                    lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders27LeftTop] = true;
                                }
                            }
                            else
                            {
                                // Neither the top nor the bottom neighbour is in the area, so the
                                // left edge gets the 22 piece.
                                lockEffectiveAreaActivateFlags[(int)LockEffectiveAreaType.LockBorders22Left] = true;
                            }
                        }
                    }

                    // An interior tile, whose eight neighbours all belong to the area, sets no
                    // flag. It then gets no parent object, and its slot in
                    // locksEffectiveAreaGameObjects is left as it was.
                    bool activateFlagExists = false;
                    for (int j = 0; j < lockEffectiveAreaActivateFlags.Length; j++)
                    {
                        activateFlagExists = lockEffectiveAreaActivateFlags[j];
                        if (activateFlagExists == true)
                        {
                            break;
                        }
                    }

                    if (activateFlagExists == true)
                    {
                        // The parent is placed at the tile's world point with no rotation, and
                        // every piece is then offset from it in local space.
                        GameObject lockEffectiveAreaParentGameObject = Instantiate(lockBordersParentPrefab, ConvertMapPointToWorldPoint(lockMapPoints[i]), Quaternion.identity);
                        lockEffectiveAreaParentGameObject.transform.SetParent(locksEffectiveAreaLayer.transform);
                        // The parent is recorded under the tile's map coordinates so
                        // DeactivateLockEffectiveArea can destroy it. Any object already stored in
                        // that slot is simply replaced by the new reference.
                        locksEffectiveAreaGameObjects[lockMapPoints[i].x, lockMapPoints[i].y] = lockEffectiveAreaParentGameObject;
                        // Pieces are created in the enum's numeric order, not in the order they
                        // were detected. A kind is created at most once per tile, because
                        // duplicate detections only set the same flag again.
                        for (int k = 0; k < lockEffectiveAreaActivateFlags.Length; k++)
                        {                        
                            if (lockEffectiveAreaActivateFlags[k] == true)
                            {
                                // Each case picks a prefab size, a local offset from the tile
                                // centre and a z rotation. Top pieces sit at y 0.12 with 90
                                // degrees, right pieces at x 0.12 with 0, bottom pieces at y -0.12
                                // with -90, and left pieces at x -0.12 with 180. The other offset
                                // shifts a longer piece toward the side it extends to.
                                switch ((LockEffectiveAreaType)k)
                                {
                                   case LockEffectiveAreaType.LockBorders22Top:
                                        // Example: a lone tile's top edge is a 22 piece placed
                                        // 0.11 right of and 0.12 above the tile centre, turned 90
                                        // degrees.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders22Prefab, isOpen, lockMapPoints[i], 0.11f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders22Right:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders22Prefab, isOpen, lockMapPoints[i], 0.12f, -0.11f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders22Bottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders22Prefab, isOpen, lockMapPoints[i], -0.11f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders22Left:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders22Prefab, isOpen, lockMapPoints[i], -0.12f, 0.11f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25TopRight:
                                        // Compare 25TopLeft below: the same prefab is moved from x
                                        // 0.11 to 0.14 when its TopRight form is used.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], 0.14f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25TopLeft:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], 0.11f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25RightBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], 0.12f, -0.14f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25RightTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], 0.12f, -0.11f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25BottomLeft:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], -0.14f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25BottomRight:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], -0.11f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25LeftTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], -0.12f, 0.14f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders25LeftBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders25Prefab, isOpen, lockMapPoints[i], -0.12f, 0.11f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27TopRight:
                                        // The TopRight 27 piece sits at x 0.16, while TopLeft
                                        // stays at 0.11.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], 0.16f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27TopLeft:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], 0.11f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27RightBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], 0.12f, -0.16f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27RightTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], 0.12f, -0.11f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27BottomLeft:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], -0.16f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27BottomRight:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], -0.11f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27LeftTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], -0.12f, 0.16f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders27LeftBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders27Prefab, isOpen, lockMapPoints[i], -0.12f, 0.11f, 180f);
                                        break;

                                    case LockEffectiveAreaType.LockBorders28Top:
                                        // The straight 28 pieces use the 0.14 shift on their own
                                        // axis, in all four directions.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders28Prefab, isOpen, lockMapPoints[i], 0.14f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders28Right:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders28Prefab, isOpen, lockMapPoints[i], 0.12f, -0.14f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders28Bottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders28Prefab, isOpen, lockMapPoints[i], -0.14f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders28Left:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders28Prefab, isOpen, lockMapPoints[i], -0.12f, 0.14f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30TopRight:
                                        // The 30 pieces use 0.16 for the TopRight, RightBottom,
                                        // BottomLeft and LeftTop variants and 0.14 for the other
                                        // four.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], 0.16f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30TopLeft:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], 0.14f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30RightBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], 0.12f, -0.16f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30RightTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], 0.12f, -0.14f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30BottomLeft:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], -0.16f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30BottomRight:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], -0.14f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30LeftTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], -0.12f, 0.16f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders30LeftBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders30Prefab, isOpen, lockMapPoints[i], -0.12f, 0.14f, 180f);
                                        break;

                                    case LockEffectiveAreaType.LockBorders32Top:
                                        // All four 32 pieces use the 0.16 shift on their own axis.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders32Prefab, isOpen, lockMapPoints[i], 0.16f, 0.12f, 90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders32Right:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders32Prefab, isOpen, lockMapPoints[i], 0.12f, -0.16f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders32Bottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders32Prefab, isOpen, lockMapPoints[i], -0.16f, -0.12f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBorders32Left:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBorders32Prefab, isOpen, lockMapPoints[i], -0.12f, 0.16f, 180f);
                                        break;

                                    case LockEffectiveAreaType.LockBordersCornerInRightTop:
                                        // Inner corner pieces sit 0.11 from the centre on both
                                        // axes, in the matching quadrant, and are turned by
                                        // 90-degree steps so one sprite covers all four corners.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerInPrefab, isOpen, lockMapPoints[i], 0.11f, 0.11f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBordersCornerInRightBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerInPrefab, isOpen, lockMapPoints[i], 0.11f, -0.11f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBordersCornerInLeftBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerInPrefab, isOpen, lockMapPoints[i], -0.11f, -0.11f, 180f);
                                        break;
                                    case LockEffectiveAreaType.LockBordersCornerInLeftTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerInPrefab, isOpen, lockMapPoints[i], -0.11f, 0.11f, 90f);
                                        break;

                                    case LockEffectiveAreaType.LockBordersCornerOutRightTop:
                                        // Outer corner pieces sit a little further out, at 0.13 on
                                        // both axes. The -180 below gives the same orientation as
                                        // 180.
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerOutPrefab, isOpen, lockMapPoints[i], 0.13f, 0.13f, 0f);
                                        break;
                                    case LockEffectiveAreaType.LockBordersCornerOutRightBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerOutPrefab, isOpen, lockMapPoints[i], 0.13f, -0.13f, -90f);
                                        break;
                                    case LockEffectiveAreaType.LockBordersCornerOutLeftBottom:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerOutPrefab, isOpen, lockMapPoints[i], -0.13f, -0.13f, -180f);
                                        break;
                                    case LockEffectiveAreaType.LockBordersCornerOutLeftTop:
                                        LockEffectiveAreaInstantiate(lockEffectiveAreaParentGameObject, lockBordersCornerOutPrefab, isOpen, lockMapPoints[i], -0.13f, 0.13f, 90f);
                                        break;
                                }
                            }
                        }                                            
                    }

                    // clean values for the next loop
                    for (int j = 0; j < lockEffectiveAreaActivateFlags.Length; j++)
                    {
                        // Every flag is cleared so the next tile starts with none set. Without
                        // this, one tile's pieces would be drawn again on every later tile.
                        lockEffectiveAreaActivateFlags[j] = false;
                    }
                }                    
            }                                                          
        }                                                
    } // end ActivateLockEffectiveArea

    /// <summary>
    /// Creates one border piece as a child of a tile's parent. When useGreenBorder is true, the
    /// prefab's sprite is replaced by the green sprite of the same size, matched by comparing the
    /// prefab against each known border prefab.
    /// </summary>
    private void LockEffectiveAreaInstantiate(GameObject parentGameObject, GameObject prefab, bool useGreenBorder, BasicTypes.Vector2i mapPoint, float localPositionX, float localPositionY, float eulerAnglesZ)
    {
        Vector3 prefabPosition = Vector3.zero;
        Vector3 prefabEulers = Vector3.zero;

        // The piece is created at the origin, and its real place is set only after it has been
        // parented.
        GameObject lockEffectiveAreaGameObject = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        if (useGreenBorder == true)
        {
            // This value is the fallback when the prefab matches none of the branches below, so an
            // unknown prefab would get the 22 green sprite.
            Sprite greenSprite = lockBorders22GreenSprite;
            if (prefab == lockBorders22Prefab)
            {  
                greenSprite = lockBorders22GreenSprite;
            } 
            else if (prefab == lockBorders25Prefab)
            {  
                greenSprite = lockBorders25GreenSprite;
            }
            else if (prefab == lockBorders27Prefab)
            {  
                greenSprite = lockBorders27GreenSprite;
            }
            else if (prefab == lockBorders28Prefab)
            {  
                greenSprite = lockBorders28GreenSprite;
            }
            else if (prefab == lockBorders30Prefab)
            {  
                greenSprite = lockBorders30GreenSprite;
            }
            else if (prefab == lockBorders32Prefab)
            {  
                greenSprite = lockBorders32GreenSprite;
            }
            else if (prefab == lockBordersCornerInPrefab)
            {  
                greenSprite = lockBordersCornerInGreenSprite;
            }
            else if (prefab == lockBordersCornerOutPrefab)
            {  
                greenSprite = lockBordersCornerOutGreenSprite;
            }

            // The prefab's root object must carry a SpriteRenderer; otherwise GetComponent returns
            // null and this assignment throws.
            lockEffectiveAreaGameObject.GetComponent<SpriteRenderer>().sprite = greenSprite;
        }            
        
        // Parenting comes before the localPosition assignment, so the offset is measured from the
        // tile's parent rather than from the world origin.
        lockEffectiveAreaGameObject.transform.SetParent(parentGameObject.transform);
        prefabPosition.x = localPositionX;      
        prefabPosition.y = localPositionY;      
        lockEffectiveAreaGameObject.transform.localPosition = prefabPosition;      
        prefabEulers.z = eulerAnglesZ;
        // This sets the world rotation. The parent was created with no rotation and is not turned
        // here, so this equals the piece's local rotation.
        lockEffectiveAreaGameObject.transform.eulerAngles = prefabEulers;
    }

    /// <summary>
    /// Deactivates lock effective area.
    /// </summary>
    /// <returns>The lock map points.</returns>
    /// <param name="blockType">Lock block type.</param>
    /// <param name="mapPoint">Lock block map point.</param>
    public List<BasicTypes.Vector2i> DeactivateLockEffectiveArea(World.BlockType blockType, BasicTypes.Vector2i mapPoint)
    {
        // The method returns null when the block is not a small lock or when the world item does
        // not implement ILockSmall.
        List<BasicTypes.Vector2i> lockMapPoints = null;
        if (ConfigData.IsBlockLockSmall(blockType) == true)
        {
            ILockSmall iLockBlock = world.worldItemsData[mapPoint.x][mapPoint.y] as ILockSmall;
            if (iLockBlock != null)
            {
                // The lock's own list of area tiles is read again and used to look up each parent.
                // Tiles that never got a parent, such as interior ones, are passed over by the
                // null check.
                lockMapPoints = iLockBlock.GetLockMapPoints();
                for (int i = 0; i < lockMapPoints.Count; i++)
                {
                    if (locksEffectiveAreaGameObjects[lockMapPoints[i].x, lockMapPoints[i].y] != null)
                    {
                        // Destroying the parent also destroys all of its child border pieces. The
                        // array slot itself is not reassigned here.
                        Destroy(locksEffectiveAreaGameObjects[lockMapPoints[i].x, lockMapPoints[i].y]);
                    }
                }
            }
        }
        // The same list of area tiles that drove the clean-up is handed back to the caller.
        return lockMapPoints;
    }

	/// <summary>
	/// Writes the world twice to the application's persistent data folder: once as XML text and
	/// once as BSON compressed with LZMA.
	/// </summary>
	public void SaveWorld()
    {
        string saveString = world.GetAsXML();

        // Encoding.Unicode is UTF-16 little-endian, so LoadWorld must decode save.xml with the
        // same encoding, which it does.
        var bytes = Encoding.Unicode.GetBytes(saveString);

        // FileMode.Create replaces any earlier file. BinaryWriter.Write(byte[]) writes the raw
        // bytes with no length prefix, and the using block closes the file even when an exception
        // is thrown.
        using (var writer = new BinaryWriter(File.Open(Application.persistentDataPath + "/save.xml", FileMode.Create)))
        {
            writer.Write(bytes);
        }        

        BSONObject bsonObject = world.GetEverythingAsBSON();
        // The BSON document from the world is serialized, then compressed with a 512 KiB
        // dictionary before writing.
        byte[] compressedFile = LZMAtools.CompressByteArrayToLZMAByteArray(SimpleBSON.Dump(bsonObject), LZMAtools.LZMADictionarySize.Dict512KiB);        

        using (var writer = new BinaryWriter(File.Open(Application.persistentDataPath + "/SAVEFILEBSON", FileMode.Create)))
        {
            writer.Write(compressedFile);
        }        
    }

	/// <summary>
	/// Chooses a source in a fixed order: if ConfigData.loadFromBson holds a key, the world comes
	/// from Redis, otherwise from save.xml, and otherwise only a log line is written.
	/// </summary>
	public void LoadWorld()
    {
        string loadPath = Application.persistentDataPath + "/save.xml";
        if (ConfigData.loadFromBson != string.Empty)
        {
            Redis redis = new Redis("127.0.0.1");
            // The stored value is read under the configured key plus "_worldData", decompressed
            // from LZMA and parsed as BSON. It is then loaded into the existing world object; this
            // branch does not call the setup methods used in the XML branch.
            world.SetWorldFromBSON(SimpleBSON.Load(LZMAtools.DecompressLZMAByteArrayToByteArray(redis.Get(ConfigData.loadFromBson + "_worldData"))));
            redis.Dispose();
        }
        else if (File.Exists(loadPath))
        {
            byte[] data = System.IO.File.ReadAllBytes(loadPath);            
            // Unlike the BSON branch, this one replaces the world reference with a newly
            // deserialized object, so any code still holding the old world object keeps the old
            // data.
            world = XmlSerializeHelpers.Deserialize<World>(Encoding.Unicode.GetString(data));

            // The setup calls run only after deserialization, in this order: InitWorldAfterLoad
            // first, then the two lock helpers.
            world.InitWorldAfterLoad();
            
            world.SetLockWorldHelper();
            world.SetLockSmallHelper();
        }
        else
        {
            // A missing file only writes a log line; the world is left as it was.
            Debug.Log("File not found");
        }
    }

    /// <summary>
    /// Sets Renderer.enabled on every cell inside world.worldSizeX by world.worldSizeY, so the
    /// array passed in must be at least that large. Only the renderer on each root object is
    /// touched, not those on its children. Objects stay active, so their scripts keep running while
    /// hidden.
    /// </summary>
    void ShowOrHideHelper(GameObject[,] gameObjects, bool flag)
    {
        for (int x = 0; x < world.worldSizeX; x++)
        {
            for (int y = 0; y < world.worldSizeY; y++)
            {
                // Empty cells and objects with no Renderer are skipped, so sparse layers are
                // handled safely.
                if (gameObjects[x, y] != null && gameObjects[x, y].GetComponent<Renderer>() != null)
                {
                    gameObjects[x, y].GetComponent<Renderer>().enabled = flag;
                }
            }
        }
    }

    /// <summary>
    /// The six public methods from here on each call the helper on one layer array, with true to
    /// show and false to hide.
    /// </summary>
    public void ShowBlockBackgrounds ()
    {
        ShowOrHideHelper(blockBackgroundGameObjects, true);
    }

    public void HideBlockBackgrounds()
    {
        ShowOrHideHelper(blockBackgroundGameObjects, false);
    }

    public void ShowBlocks ()
    {
        ShowOrHideHelper(blockGameObjects, true);
    }

    public void HideBlocks()
    {
        ShowOrHideHelper(blockGameObjects, false);
    }

    public void ShowBlockWaters ()
    {
        ShowOrHideHelper(blockWaterGameObjects, true);
    }

    public void HideBlockWaters()
    {
        ShowOrHideHelper(blockWaterGameObjects, false);
    }

    /// <summary>
    /// Creates the tutorial bot object for one map cell and registers it in both per-cell arrays.
    /// ActivateTutorialBot and ChangeTutorialBotDirection look up the bot only through
    /// blockGameObjects.
    /// </summary>
    private void InstantiateTutorialBot(int x, int y)
    {
        // The prefab is loaded from Resources by path. If it is missing, Resources.Load gives null
        // and Instantiate throws.
        GameObject protoTutorialBot = Instantiate (Resources.Load ("Prefabs/TutorialBot") as GameObject, new Vector3 (), Quaternion.identity);
        protoTutorialBot.name = ConfigData.tutorialBotName;
        protoTutorialBot.transform.SetParent (blockLayer.transform);

        // Any object already referenced in these two cells is overwritten, not destroyed.
        blockGameObjects [x, y] = protoTutorialBot;
        blockSpriteTransforms [x, y] = protoTutorialBot.transform;
        
        Vector3 piecePosision = ConvertMapPointToWorldPoint (new BasicTypes.Vector2i (x, y));
        // The bot is lowered by half a tile. For example, if tileSizeY were 0.32, it would sit
        // 0.16 below the cell's world point.
        piecePosision.y += -ConfigData.tileSizeY * 0.5f;
        // This is a local position under blockLayer, so it matches the world point only while
        // blockLayer has no offset of its own.
        blockSpriteTransforms [x, y].localPosition = piecePosision;  
        
        // The bot's first facing comes from the direction already stored in its world item data.
        ChangeTutorialBotDirection(new BasicTypes.Vector2i (x, y));
    }

    /// <summary>
    /// Activates the tutorial bot, but first it turns the bot to direction of player relative to bot position
    /// </summary>
    /// <returns>The tutorial bot.</returns>
    /// <param name="mapPoint">Map point.</param>
    public TutorialBot ActivateTutorialBot(BasicTypes.Vector2i mapPoint, TutorialBotData tutorialBotWorldItemData)
    {
        // Returns null, and does nothing else, when the data is null, the cell is empty, or the
        // object in the cell has no TutorialBot component.
        if (tutorialBotWorldItemData != null && blockGameObjects[mapPoint.x, mapPoint.y] != null)
        {
            TutorialBot tutorialBotGameObject = blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<TutorialBot>();

            if (tutorialBotGameObject != null)
            {
                string deltaKey = tutorialBotWorldItemData.deltaKey;
                // Only keys longer than one character are recorded. Null, empty and one-character
                // keys are ignored.
                if (deltaKey != null && deltaKey != string.Empty && deltaKey.Length > 1)
                {
                    // The step is recorded by a coroutine after a short delay, so this method
                    // returns without waiting for it.
                    StartCoroutine(WaitToRecordTutorialStep(deltaKey));
                }

                // The stored integers are cast straight to the animation enums, so they must be
                // valid values of those enums.
                tutorialBotGameObject.PlayBodyAnimation((TutorialBot.TutorialBotBodyAnimationType)tutorialBotWorldItemData.bodyAnimation);
                if (tutorialBotWorldItemData.playFaceAnimation == true)
                {
                    tutorialBotGameObject.PlayFaceAnimation((TutorialBot.TutorialBotFaceAnimationType)tutorialBotWorldItemData.faceAnimation);
                }

                // The bot turns toward the player for every body animation except values 4 and 5.
                // With those two, it keeps its current facing.
                if(tutorialBotWorldItemData.bodyAnimation != 5 && tutorialBotWorldItemData.bodyAnimation != 4)
                {
                    if(ConvertMapPointToWorldPoint(mapPoint).x < player.gameObject.transform.position.x)
                    {
                        // Example: a bot at world x 2.0 and a player at x 3.5 give 2.0 < 3.5, so
                        // direction 3 is stored; a player at x 1.0 gives direction 7. When the x
                        // values are equal, 7 is chosen.
                        tutorialBotWorldItemData.direction = 3;
                    }
                    else
                    {
                        tutorialBotWorldItemData.direction = 7;
                    }
                                    
                    // ChangeTutorialBotDirection reads the direction back through
                    // world.GetWorldItemData(mapPoint). The new value is only seen there if
                    // tutorialBotWorldItemData is the same object the world holds for that cell.
                    ChangeTutorialBotDirection(mapPoint);
                }
                
                // The activation sound plays each time a bot is found, whether or not it turned.
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ActivateBlock, World.BlockType.TutorialBot);

                return tutorialBotGameObject;
            }
        }
        return null;
    } // end ActivateTutorialBot

    /// <summary>
    /// Waits 0.1 seconds and then records the tutorial step through the helper singleton. The
    /// coroutine belongs to this MonoBehaviour, so if its object is deactivated or destroyed during
    /// the wait, the step is not recorded.
    /// </summary>
    IEnumerator WaitToRecordTutorialStep(string deltaKey)
    {
        yield return new WaitForSeconds(0.1f);
        DeltaDNAHelper.Instance.RecordTutorialStep(deltaKey);
    }

    public void ChangeTutorialBotDirection(BasicTypes.Vector2i mapPoint)
    {
        // The item data is reached through the controller stored in ControllerHelper, not through
        // this instance's own world field.
        WorldItemBase worldItemData = ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
        if (worldItemData != null && blockGameObjects[mapPoint.x, mapPoint.y] != null)
        {
            TutorialBot tutorialBotGameObject = blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<TutorialBot>();
            if (tutorialBotGameObject != null)
            {
                // The direct cast throws if the item at this cell is not TutorialBotData. The
                // stored integer must be a valid Player.Direction value.
                tutorialBotGameObject.LookAtDirection((Player.Direction)((TutorialBotData)worldItemData).direction);
            }
        }
    }

    /// <summary>
    /// Forwards the animation request to the QuestNPC in the given cell. An empty cell, or an
    /// object without a QuestNPC component, is skipped with no error.
    /// </summary>
    public void PlayQuestNPCAnimation(BasicTypes.Vector2i mapPoint, QuestNPC.QuestNPCBodyAnimationType questNPCBodyAnimation, float changeAnimationAfterTime, QuestNPC.QuestNPCBodyAnimationType questNPCNextBodyAnimation)
    {
        if (blockGameObjects[mapPoint.x, mapPoint.y] != null)
        {
            QuestNPC questNPC = blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<QuestNPC>();
            if (questNPC != null)
            {
                questNPC.PlayBodyAnimation(questNPCBodyAnimation, changeAnimationAfterTime, questNPCNextBodyAnimation);
            }
        }
    }

    /// <summary>
    /// Takes the AI enemy out of the world; projectiles go back to their pool, the others are destroyed.
    /// </summary>
    public void DestroyAIEnemy(int aiEnemyID)
    {
        AIEnemyMonoBehaviourBase aiEnemyMonoBehaviour;
        // An unknown ID does nothing, so calling this twice for the same enemy is harmless.
        if (aiEnemyMonoBehaviours.TryGetValue(aiEnemyID, out aiEnemyMonoBehaviour))
        {
            // The entry is removed before the null check, so it leaves the dictionary even when
            // the stored component is already gone.
            aiEnemyMonoBehaviours.Remove(aiEnemyID);
            if (aiEnemyMonoBehaviour != null)
            {
                aiEnemyMonoBehaviour.Destroy();
            }
        }
    }

    /// <summary>
    /// Only asks AIEnemies to play the Dying animation for this ID; this method neither removes nor
    /// destroys anything itself.
    /// </summary>
    public void DoAIEnemyDyingAnimationOrDestroy(int aiEnemyID)
    {
        AIEnemies.PlayAnimation(aiEnemyID, AIEnemyAnimationAnimationNames.Dying);
    }

    /// <summary>
    /// Uses the pooled hit effects in turn, as a ring. The index is advanced before use, so with 4
    /// effects and the index at 3, the next hit uses slot 0.
    /// </summary>
    public void DoTakeHitEffectForAIEnemy(Vector3 position, World.BlockType topArmBlockType)
    {
        hitEffectAnimationsIndex++;
        hitEffectAnimationsIndex %= hitEffectAnimations.Length;
        // An empty slot is skipped for this hit, but the index has already moved on, so the next
        // hit tries the following slot.
        if (hitEffectAnimations[hitEffectAnimationsIndex] != null)
        {
            // The position is a copy of the caller's Vector3. Each axis is jittered by up to 0.04
            // either way so repeated hits do not stack exactly.
            position.x += UnityEngine.Random.Range(-0.04f, 0.04f);
            position.y += UnityEngine.Random.Range(-0.04f, 0.04f);
            hitEffectAnimations[hitEffectAnimationsIndex].Activate(position, true);
        }
    }
} // end class WorldController
