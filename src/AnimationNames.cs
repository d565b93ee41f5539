/*
 * Names of the player's body and face animations. The number of a name is stored in BSON and sent
 * to the server (EnumTools.StoreAnimationNamesToBSON), so new names go at the end, before
 * END_OF_THE_ENUM. Null, the default value, means "no animation" (an animation with no next one).
 * Face expressions start with "Face"; each talking face ends with "Talk".
 */
public enum AnimationNames
{
    Null,
    None = Null,

    // body
    Idle,
    Move,
    Jump,
    JumpWings,
    StartFall,
    Fall,
    FallParachute,
    Swim,
    Hit,
    HitMove,
    Shoot,
    ShootMove,
    HoldGun,
    ThrowBlock,
    TakeHit,
    Dying,
    Invisible,
    Sit,
    SitInBath,
    Sleep,
    SleepInBed,

    // body expressions
    Wave,
    Waveone,
    Applause,
    ThumbsUp,
    PointForward,
    Dunno,
    Surprised,
    Furious,
    Depressed,
    DepressedLoop,
    JollyArms,
    RockRock,
    Honk,
    Wink,
    Tired,

    // faces
    FaceContent,
    FaceContentTalk,
    FaceHappy,
    FaceHappyTalk,
    FaceSad,
    FaceSadTalk,
    FaceAngry,
    FaceAngryTalk,
    FaceAngryMutru,
    FaceAngryMutruTalk,
    FaceSurprised,
    FaceSurprisedTalk,
    FaceSuspicious,
    FaceSuspiciousTalk,
    FaceSerious,
    FaceSeriousTalk,
    FaceVicious,
    FaceViciousTalk,
    FaceTired,
    FaceTiredTalk,
    FaceHoldBreath,
    FaceHoldBreathTalk,
    FaceDying,
    FaceDevastated,
    FaceFurious,
    FaceGoofySmile,
    FaceJoyfull,
    FaceLaugh,

    END_OF_THE_ENUM
}
