/*
 * The places on the player's body where a wearable is drawn. A value is the index into
 * PlayerData.hotSpotsBlockTypes (35 places) and the number WearableHotSpotsValidity's table lists,
 * so the numbers are fixed. Some screens call a place by another name; those names are listed
 * after the place they mean.
 */
public enum AnimationHotSpots
{
    None = 0,
    Face = 1,
    Eyebrows = 2,
    Eyeballs = 3,
    PupilLeft = 4,
    Mouth = 5,
    Torso = 6,
    TopArm = 7,
    BottomArm = 8,
    Legs = 9,
    Hat = 10,
    Hair = 11,
    Mask = 12,
    ContactLenses = 13,
    TorsoFront = 18,
    TorsoBack = 19,
    ArmTopRight = 20,
    Pants = 21,
    ArmTopLeft = 22,
    BottomArmReplacerLeft = 23,
    BellyReplacerLeft = 24,
    BellyReplacerRight = 25,
    BottomArmReplacerRight = 26,
    TopArmItem = 27,
    Back = 28,
    PupilRight = 29,
    Eyelashes = 31,

    END_OF_THE_ENUM = 35,

    EyeBrows = Eyebrows,
    EyeBalls = Eyeballs,
    EyeLashes = Eyelashes,
    Eyes = ContactLenses,
    FunctionalHead = ContactLenses
}
