/*
 * Covers the area around the player with a grid of dark sprites and sets each sprite's alpha to
 * shade the view. Init must run once before Update does anything; it spawns a 65 by 41 grid under
 * this object's transform and lights the center. Each frame Update reads the player's map point
 * from the world controller. When that point has changed or ForceUpdate was called,
 * UpdateDarkPosition moves the whole grid and DoLight recomputes alpha for the cells near the
 * grid's center from the blocks beneath them.
 */
using UnityEngine;

public class DarkController : MonoBehaviour {

    private Transform myTransform;

    private bool isInited = false;
    public GameObject darkPrefab;

    /// <summary>
    /// Indexed [x, y] from zero to xAmount-1 and yAmount-1. Cell (xRange, yRange) is the center
    /// that DoLight shades around.
    /// </summary>
    private DarkObject[,] darkObjects;

    private int tempFreeSpaceXCounter;
    private int tempFreeSpaceYCounter;
    
    /// <summary>
    /// Half-sizes of the grid in cells: 32 and 20 give a grid of 65 by 41.
    /// </summary>
    private int xRange = 32;
    private int yRange = 20;
    private int xAmount;
    private int yAmount;

    private Color32 tempColor32;

    /// <summary>
    /// Light radius in cells. DoLight covers the square from center-6 to center+6, which stays
    /// inside the array only while lightRange does not exceed xRange or yRange.
    /// </summary>
    private int lightRange = 6;

    private float maxLightDistance;

    private bool isDarkVisible = false;

    private bool forceUpdate = false;

    /// <summary>
    /// Alpha bounds for the dark sprites: minAlpha at the center of the light, maxAlpha at full
    /// darkness.
    /// </summary>
    private byte minAlpha = 50;
    private byte maxAlpha = 200;

    private BasicTypes.Vector2i currentPlayerMapPoint = new BasicTypes.Vector2i(0, 0);
    private BasicTypes.Vector2i lastPlayerMapPoint = new BasicTypes.Vector2i(0, 0);

    private BasicTypes.Vector2i currentFreeSpaceMapPoint = new BasicTypes.Vector2i(0, 0);
    private BasicTypes.Vector2i tempFreeSpaceMapPoint = new BasicTypes.Vector2i(0, 0);

    private BasicTypes.Vector2i lastUpdateFreeSpacePositionMapPoint = new BasicTypes.Vector2i(0, 0);

    private BasicTypes.Vector2i tempMapPoint;

    private Vector2 tempCenterVector2;
    private Vector2 tempTargetVector2;

    private byte tempAlpha;

    public struct DarkObject
    {
        public GameObject gameObject;
        public SpriteRenderer spriteRenderer;
    }

    /// <summary>
    /// Initialize the DarkController this instance.
    /// Set up references, set static values, create objects and set inited to true.
    /// </summary>
    public void Init()
    {
        // A second call returns early, so the grid is never spawned twice.
        if (isInited) return;
        myTransform = base.transform;

        // The distance from the origin to (lightRange, 0), which is 6. DoLight divides by it to
        // turn a distance into a 0-to-1 factor.
        maxLightDistance = Vector2.Distance(Vector2.zero, new Vector2(lightRange, 0f));
        
        xAmount = (xRange * 2) + 1;
        yAmount = (yRange * 2) + 1;

        darkObjects = new DarkObject[xAmount, yAmount];

        for (int x = 0; x < xAmount; ++x)
        {
            for (int y = 0; y < yAmount; ++y)
            {
                SetFreeSpace(x, y);
            }
        }

        DoLight(xRange, yRange);

        isInited = true;
    }

    /// <summary>
    /// Checks if the player has changed position, if so update the darkness
    /// </summary>
    void Update()
    {
        if (isInited == false)
        {
            return;
        }

        // Needs the world controller and its player to exist before the first call after Init.
        currentPlayerMapPoint = ControllerHelper.worldController.player.GetPlayerMapPoint();

        // Recomputes when the player moved or a forced update is pending, and then only if the
        // point differs from currentFreeSpaceMapPoint.
        if (forceUpdate || lastPlayerMapPoint != currentPlayerMapPoint)
        {
            if (currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x ||
                currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)
            {
                UpdateDarkPosition(currentPlayerMapPoint);
                DoLight(xRange, yRange);
            }
        }

        // Saved after the check, so the next frame compares against this frame's point.
        lastPlayerMapPoint = currentPlayerMapPoint;
    }

    private void SetFreeSpace(int x, int y)
    {
        // Each sprite is placed at the world point of map cell (x, y) and then parented. Moving
        // myTransform therefore moves the whole grid as one.
        GameObject darkGameObject = Instantiate(darkPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint(x, y), darkPrefab.transform.rotation);

        darkGameObject.transform.SetParent(myTransform);

        darkObjects[x, y].gameObject = darkGameObject;

        darkObjects[x, y].spriteRenderer = darkGameObject.GetComponent<SpriteRenderer>();
        tempColor32 = darkObjects[x, y].spriteRenderer.color;// sprite color

        // Every cell starts at maxAlpha, before any lighting is applied.
        tempColor32.a = maxAlpha;// Alpha sprite color

        darkObjects[x, y].spriteRenderer.color = tempColor32;// sprite color
    }
    
    private void DoLight(int x, int y)
    {
        tempCenterVector2.x = x;
        tempCenterVector2.y = y;       

        // Coordinates here are grid indices, not map cells. The center (32, 20) gives a range of
        // 26 to 38 in x and 14 to 26 in y.
        for (int tempX = x - lightRange; tempX <= x + lightRange; ++tempX)
        {
            for (int tempY = y - lightRange; tempY <= y + lightRange; ++tempY)
            {
                tempTargetVector2.x = tempX;
                tempTargetVector2.y = tempY;

                // Finds the map cell under this sprite, which depends on where UpdateDarkPosition
                // last placed the grid.
                tempMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(darkObjects[tempX, tempY].gameObject.transform.position);

                // Clamps the point to 0..worldSizeX-1 and 0..worldSizeY-1, so sprites past the
                // world edge sample the nearest edge cell.
                if (tempMapPoint.x < 0)
                {
                    tempMapPoint.x = 0;
                }
                else if (tempMapPoint.x > ControllerHelper.worldController.world.worldSizeX - 1)
                {
                    tempMapPoint.x = ControllerHelper.worldController.world.worldSizeX - 1;
                }

                if (tempMapPoint.y < 0)
                {
                    tempMapPoint.y = 0;
                }
                else if (tempMapPoint.y > ControllerHelper.worldController.world.worldSizeY - 1)
                {
                    tempMapPoint.y = ControllerHelper.worldController.world.worldSizeY - 1;
                }

                // A cell with no background, block or water stays at maxAlpha. Any other cell is
                // shaded by its distance from the center.
                if (ControllerHelper.worldController.world.GetBlockBackgroundType(tempMapPoint) == World.BlockBackgroundType.None &&
                    ControllerHelper.worldController.world.GetBlockType(tempMapPoint) == World.BlockType.None &&
                    ControllerHelper.worldController.world.GetBlockWaterType(tempMapPoint) == World.BlockWaterType.None)
                {
                    tempAlpha = maxAlpha;
                }
                else
                {
                    // Mathf.Lerp clamps its factor to the range 0 to 1. For example, a cell 3 away
                    // gives 3/6 = 0.5 and an alpha of 125. A corner about 8.49 away gives 1.41,
                    // which is clamped to 1 and yields 200.
                    tempAlpha = (byte)Mathf.Lerp(minAlpha, maxAlpha, Vector2.Distance(tempCenterVector2, tempTargetVector2) / maxLightDistance);
                }

                tempColor32 = darkObjects[tempX, tempY].spriteRenderer.color;// sprite color		

                tempColor32.a = tempAlpha;// Alpha sprite color

                darkObjects[tempX, tempY].spriteRenderer.color = tempColor32;// sprite color
            }
        }
    }

    private void UpdateDarkPosition(BasicTypes.Vector2i mapPoint)
    {
        // Offsets by the half-sizes so the grid origin sits xRange and yRange cells before the
        // given point. A player at (100, 50) puts the origin at (68, 30).
        mapPoint.x -= xRange;
        mapPoint.y -= yRange;

        // Skips the transform write when the origin has not changed.
        if (lastUpdateFreeSpacePositionMapPoint != mapPoint)
        {
            myTransform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
        }

        lastUpdateFreeSpacePositionMapPoint.x = mapPoint.x;
        lastUpdateFreeSpacePositionMapPoint.y = mapPoint.y;
    }
    
    public void ForceUpdate()
    {
        // Sets a flag that Update checks alongside player movement, so the position and lighting
        // are redone even when the player has not moved.
        forceUpdate = true;
    }
}
