/*
 * Holds a coffin item's saved state: whether it is closed, whether a player is inside, and that
 * player's id. GetAsBSON writes the base item data and these three fields, SetViaBSON reads them
 * back under the same keys, and DoesValidate requires all three keys. The setters are independent,
 * so keeping isPlayerIn and playerId consistent is left to the caller.
 */
using UnityEngine;
using Kernys.Bson;

public class MimicCoffinData : WorldItemBase, IReservedPosition
{
    // Vars
    #region VARS

    // bson keys
    private static readonly string isClosedKey = "isClosed";
    private static readonly string isPlayerInKey = "isPlayerIn";
    private static readonly string playerIdKey = "playerId";

    // vars
    public bool isClosed = false;
    public bool isPlayerIn = false;
    public string playerId = string.Empty;

    #endregion

    // Network methods
    #region NETWORK

    // constructor required for the WorldDataDictionary
    public MimicCoffinData() : base(0, World.BlockType.MimicCoffin) { }

    // constructor required for the WorldItemFactory
    public MimicCoffinData(int itemId) : base(itemId, World.BlockType.MimicCoffin) { }

    // methods for network, saving and loading
    public override BSONObject GetAsBSON()
    {
        BSONObject myData = new BSONObject();

        // The base data is written first with the runtime class name, then the three coffin fields
        // are added.
        WriteBaseDataToBSON(myData, this.GetType().Name);

        // custom data for save and load
        myData[isClosedKey] = this.isClosed;
        myData[isPlayerInKey] = this.isPlayerIn;
        myData[playerIdKey] = this.playerId;

        return myData;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        // Each field is read only when its key is present; a missing key keeps the current value.
        ReadBaseDataFromBSON(bson);

        // custom data for save and load
        if (bson.ContainsKey(isClosedKey))
        {
            this.isClosed = (bool)bson[isClosedKey];
        }

        if (bson.ContainsKey(isPlayerInKey))
        {
            this.isPlayerIn = (bool)bson[isPlayerInKey];
        }

        if (bson.ContainsKey(playerIdKey))
        {
            this.playerId = (string)bson[playerIdKey];
        }
    }

    // validates a BSON from the server to be no manipulated with "cheating" values
    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }

        return true;
    }

    // used internal for validation above
    bool ValidateKeys(BSONObject bson)
    {
        // True only if all three keys written by GetAsBSON are present; the values are not
        // checked.
        return bson.ContainsKey(isClosedKey) &&
               bson.ContainsKey(isPlayerInKey) &&
               bson.ContainsKey(playerIdKey);
    }

    #endregion

    // Methods
    #region METHODS

    public void SetIsClosed(bool newValue)
    {
        this.isClosed = newValue;
    }

    public bool GetIsClosed()
    {
        return this.isClosed;
    }

    public void SetIsPlayerIn(bool newValue)
    {
        this.isPlayerIn = newValue;
    }

    public bool GetIsPlayerIn()
    {
        return this.isPlayerIn;
    }

    public void SetPlayerId(string newValue)
    {
        this.playerId = newValue;
    }

    public string GetPlayerId()
    {
        return this.playerId;
    }

    public void SetUseAnotherSprite(bool newValue)
    {
        // useAnotherSprite is an inherited field; this class does not add it to its own keys in
        // GetAsBSON or SetViaBSON.
        this.useAnotherSprite = newValue;
    }

    public bool GetUseAnotherSprite()
    {
        return this.useAnotherSprite;
    }

    #endregion
}
