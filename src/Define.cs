/*
 * Declares shared enums and callback delegate types for the program. It holds no state or logic,
 * only named integer constants and void-returning method signatures. UnityEngine is imported so
 * that one delegate can take a GameObject parameter.
 */
using UnityEngine;

public enum SPIN_KIND
{
    FREE,
    COIN,
    TICKET,
}

public enum STAGE_OPEN_TYPE
{
    STUFF,
    CUSTOMER,
    EVENT,
}

public enum STUFF_TYPE
{
    NONE,
    TK2DSPRITE,
    SPINE,
    TK2DSPRITE_MIX,
}

public enum ScenarioTapKind
{
    Episode,
    Photo,
    Visitor,
    /// <summary>
    /// Max is 3, the count of the members before it, so it can size arrays or bound loops over
    /// them.
    /// </summary>
    Max,
}

/// <summary>
/// These delegates only fix signatures. Each returns void, so invoking a multicast instance runs
/// every subscriber and yields no result.
/// </summary>
public delegate void ScrollCameraFunc();
public delegate void SelectActionFunc(string name);
public delegate void SelectActionFuncWidhGameobject(string name, GameObject obj);
public delegate void SelectActionFuncWidhStuffIdx(string name, int idx);
public delegate void StaticDataFunc();

public enum SettingType
{
    Database,
    FaceBookSendCoolTime,
    FaceBookSendCount,
    MaxEnergy,
    EnergyChargingTime,
    SpecialGuest,
    MasterPerfectScore,
    MasterGoodScore,
    AdsCoolTime,
    WorldEvent,
    SleepTime,
    AdsOnOff,
}

public enum ShopItemEffectType
{
    NONE,
    Appetizer,
    FireControl,
    Invitation,
    CostumeEffect,
}

public enum ShopItems
{
    Coin,
    Gem,
    Energy,
}

public enum SpecialPackageStatus
{
    /// <summary>
    /// Starting at -1 makes Ready 0, Buyed 1 and TimeOut 2, so a default-initialised value reads
    /// Ready, not NotReady.
    /// </summary>
    NotReady = -1,
    Ready,
    Buyed,
    TimeOut,
}

public enum StageGiftBox
{
    GB_0000,
    GB_0001,
    GB_0002,
    GB_0003,
    GB_0004,
    GB_0005,
}

public enum StoreTapKind
{
    Energy,
    Gem,
    Coin,
    Tiara,
    Package,
    Event,
    /// <summary>
    /// Max is 6, the count of the members before it.
    /// </summary>
    Max,
}

public enum StoryOpenKinds
{
    None,
    EarnCoin,
    UseCoin,
    EarnTiara,
    UseTiara,
    UseTicket,
    BuyCostume,
    QuestComplete,
    RestaurantIncome,
    GainStar,
    StageAchieve,
    StageClear,
    StageFail,
    ServeSuccess,
    ServeFail,
    Willy,
    Looloo,
    LuckyBall,
    LuckyBallFail,
    GuestIncome,
}

public enum StoryStatus
{
    /// <summary>
    /// Because NONE is -1, a default-initialised StoryStatus reads CLOSE (0).
    /// </summary>
    NONE = -1,
    CLOSE,
    OPEN,
    NEW,
}

public enum StoryTypes
{
    None,
    ST_0000,
    ST_0001,
    ST_0002,
    ST_0003,
    ST_0004,
    ST_0005,
    ST_0006,
    ST_0007,
    ST_0008,
    ST_0009,
    ST_0010,
    ST_0011,
    ST_0012,
    ST_0013,
    ST_0014,
    ST_0015,
    ST_0016,
    ST_0017,
    ST_0018,
    ST_0019,
    ST_0020,
    /// <summary>
    /// Values stay consecutive: ST_0020 is 21 and ST_0030 is 22, so a name's digits don't give its
    /// integer value.
    /// </summary>
    ST_0030,
    ST_0031,
    ST_0032,
    ST_0033,
    ST_0034,
    ST_0035,
    ST_0036,
    ST_0037,
    ST_0038,
    ST_0039,
    ST_0040,
    ST_0041,
    ST_0042,
    ST_0043,
    ST_0044,
    ST_0045,
    ST_0046,
    ST_0047,
    ST_0048,
    ST_0049,
    ST_0050,
    ST_0051,
    ST_0052,
    ST_0053,
    ST_0054,
    ST_0055,
    ST_0056,
    ST_0057,
    ST_0058,
    ST_0059,
    ST_0060,
    ST_0061,
    ST_0062,
    ST_0063,
    ST_0064,
    ST_0065,
    ST_0066,
    ST_0067,
    ST_0068,
    /// <summary>
    /// The last member, with value 61.
    /// </summary>
    ST_0069,
}
