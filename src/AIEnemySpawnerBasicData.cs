/*
 * Holds the saved state of an AIEnemySpawnerBasic world item: a spawn offset, a list of possible
 * enemy types with a parallel list of shuffle-bag values, and a list of directions. GetAsBSON and
 * SetViaBSON move these fields to and from a BSONObject after the base data, using the same key
 * strings that ValidateKeys requires. GetRandomAIEnemyIndex draws a position in the enemy-type
 * list from a ShuffleBagInt filled from the two parallel lists.
 */
using System.Collections.Generic;
using Kernys.Bson;

public class AIEnemySpawnerBasicData : WorldItemBase, IAIEnemySpawner
{
    public int offsetX = 0;

    public int offsetY = 0;

    public List<int> possibleAIEnemyTypes = new List<int>();

    public List<int> aiEnemyTypesShuffleBagValue = new List<int>();

    public List<int> aiEnemyDirections = new List<int>();

    public AIEnemySpawnerBasicData(): base( 0, World.BlockType.AIEnemySpawnerBasic )
    {
    }

    public AIEnemySpawnerBasicData( int itemId ): base( itemId, World.BlockType.AIEnemySpawnerBasic )
    {
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();

        WriteBaseDataToBSON( bson, GetType().Name );

        bson[possibleAIEnemyTypesKey] = possibleAIEnemyTypes;
        bson[aiEnemyTypesShuffleBagValueKey] = aiEnemyTypesShuffleBagValue;
        bson[offsetXKey] = offsetX;
        bson[offsetYKey] = offsetY;
        bson[aiEnemyDirectionsKey] = aiEnemyDirections;

        return bson;
    }

    public override void SetViaBSON( BSONObject bson )
    {
        ReadBaseDataFromBSON( bson );

        // A key missing from the document leaves its field as it was, so SetViaBSON accepts
        // partial documents that DoesValidate would reject.
        if( bson.ContainsKey( possibleAIEnemyTypesKey ) ) { possibleAIEnemyTypes = (List<int>)bson[possibleAIEnemyTypesKey]; }
        if( bson.ContainsKey( aiEnemyTypesShuffleBagValueKey ) ) { aiEnemyTypesShuffleBagValue = (List<int>)bson[aiEnemyTypesShuffleBagValueKey]; }
        if( bson.ContainsKey( offsetXKey ) ) { offsetX = (int)bson[offsetXKey]; }
        if( bson.ContainsKey( offsetYKey ) ) { offsetY = (int)bson[offsetYKey]; }
        if( bson.ContainsKey( aiEnemyDirectionsKey ) ) { aiEnemyDirections = (List<int>)bson[aiEnemyDirectionsKey]; }
    }

    public override bool DoesValidate( BSONObject bson )
    {
        if( !ValidateKeys( bson ) )
        {
            return false;
        }

        return true;
    }

    bool ValidateKeys( BSONObject bson )
    {
        if( !bson.ContainsKey( possibleAIEnemyTypesKey ) ) return false;
        if( !bson.ContainsKey( aiEnemyTypesShuffleBagValueKey ) ) return false;
        if( !bson.ContainsKey( offsetXKey ) ) return false;
        if( !bson.ContainsKey( offsetYKey ) ) return false;
        if( !bson.ContainsKey( aiEnemyDirectionsKey ) ) return false;

        return true;
    }

    /// <summary>
    /// Writing, reading and validation all use these strings, so renaming one makes documents
    /// written under the old name fail DoesValidate and lose that field on load.
    /// </summary>
    static readonly string possibleAIEnemyTypesKey = "possibleAIEnemyTypes";
    static readonly string aiEnemyTypesShuffleBagValueKey = "aiEnemyTypesShuffleBagValue";
    static readonly string offsetXKey = "offsetX";
    static readonly string offsetYKey = "offsetY";
    static readonly string aiEnemyDirectionsKey = "aiEnemyDirections";

    /// <summary>
    /// The caller's list object itself is stored, so later changes the caller makes to it show up
    /// here and in GetAsBSON.
    /// </summary>
    public void SetPossibleAIEnemyTypes( List<int> newPossibleAIEnemyTypes )
    {
        possibleAIEnemyTypes = newPossibleAIEnemyTypes;
    }

    public List<int> GetPossibleAIEnemyTypes()
    {
        return possibleAIEnemyTypes;
    }

    public void SetAIEnemyTypesShuffleBagValues( List<int> newAIEnemyTypesShuffleBagValue )
    {
        aiEnemyTypesShuffleBagValue = newAIEnemyTypesShuffleBagValue;
    }

    public List<int> GetAIEnemyTypesShuffleBagValues()
    {
        return aiEnemyTypesShuffleBagValue;
    }

    /// <summary>
    /// Returns a position in possibleAIEnemyTypes, not an enemy type, or -1 when that list is null
    /// or empty. A new bag is built on every call, so no draw history carries over from one call to
    /// the next.
    /// </summary>
    public int GetRandomAIEnemyIndex()
    {
        int index = -1;

        ShuffleBagInt shuffleBag = new ShuffleBagInt();

        if( possibleAIEnemyTypes != null
            && possibleAIEnemyTypes.Count > 0 )
        {
            for( int i = 0; i < possibleAIEnemyTypes.Count; i++ )
            {
                // Pairs position i with the value at the same position in
                // aiEnemyTypesShuffleBagValue, so that list needs at least as many entries as
                // possibleAIEnemyTypes; for types [7, 9] with values [3, 1], the bag gets (0, 3)
                // and (1, 1).
                shuffleBag.Add( i, aiEnemyTypesShuffleBagValue[i] );
            }

            index = shuffleBag.Next();
        }

        return index;
    }

    public void SetOffsetX( int x )
    {
        offsetX = x;
    }

    public int GetOffsetX()
    {
        return offsetX;
    }

    public void SetOffsetY( int y )
    {
        offsetY = y;
    }

    public int GetOffsetY()
    {
        return offsetY;
    }

    public void SetAIEnemyDirections( List<int> newAIEnemyDirections )
    {
        aiEnemyDirections = newAIEnemyDirections;
    }

    public List<int> GetAIEnemyDirections()
    {
        return aiEnemyDirections;
    }
}
