/*
 * Holds a pending revival: a grid position, the layer it applies to and the time it heals.
 * StoreToBSON writes these into a caller-supplied object under four fixed keys, and the BSON
 * constructor reads the same keys back. Both sides therefore depend on the shared key strings.
 */
using System;
using Kernys.Bson;
using BasicTypes;

public class ReviveData {

    public Vector2i position;
    public DateTime healTime;
    public LayerType type;

    public ReviveData(Vector2i pos, DateTime healTime, LayerType type) {
        this.position = pos;
        this.healTime = healTime;
        this.type = type;
    }

    public ReviveData(BSONObject bson) {
        // Unlike the world item classes, nothing checks for a key before reading it, so the
        // document must hold all four.
        this.healTime = (DateTime)bson[healTimeStr];
        this.type = (LayerType)bson[typeStr].int32Value;
        this.position = new Vector2i((int)bson[positionXStr], (int)bson[positionYStr]);
    }

    private static readonly string healTimeStr = "healTime";
    private static readonly string typeStr = "type";
    private static readonly string positionXStr = "posX";
    private static readonly string positionYStr = "posY";

    public void StoreToBSON(BSONObject bson) {
        bson[healTimeStr] = healTime;
        // The layer is stored as its int value, so reordering or inserting LayerType members would
        // change what already-saved values mean.
        bson[typeStr] = (int)type;
        bson[positionXStr] = position.x;
        bson[positionYStr] = position.y;
    }

    public enum LayerType {
        BlockWater,
        Block,
        BackgroundBlock,
    }

}
