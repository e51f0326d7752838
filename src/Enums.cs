/*
 * Declares the shared enumerations and callback delegate types used across the game: scenes, login
 * platforms and markets, currencies, item, machine, product and interior identifiers, mail IDs,
 * and motion states for animated objects. It holds only type declarations, with no state and no
 * methods. Most members take implicit values counting up by one from zero or from an explicit
 * start, so a member's number depends on its position, and inserting a member shifts every later
 * value.
 */
using UnityEngine;
using System.ComponentModel.Design;

/// <summary>
/// NONE comes first, so it is 0 and is what default(SCENE) gives for an unset field.
/// </summary>
public enum SCENE
{
	NONE,
	LOGO,
	TITLE,
	FIRST_INTRO,
	SECOND_INTRO,
	FIRST_WORLD,
	SECOND_WORLD,
	GAME,
	CIRCLE_STAGE,
	RESUME,
	RANKING_LOBBY,
}



/// <summary>
/// FACEBOOK is 1 and WECHAT is 2 here, but 3 and 4 in MARKET, so casting one enum to the other
/// through its int value does not map the matching names.
/// </summary>
public enum LOGIN_PLATFORMS
{
	NONE,	
	FACEBOOK,
	WECHAT,
	GUEST,
}




public enum DATA_TYPE
{
	ALL,
	BOTTOM,
	MENT,
	STAGE,
	STAGEORDER,
	STAGE_ITEM,
}




public enum LBadgeCode
{
	/// <summary>
	/// HOT and GOOD follow as 1 and 2.
	/// </summary>
	None = 0,			
	HOT,
	GOOD,
};


//!< 스테이지 뱃지 코드
public enum RBadgeCode
{
	None = 0,			//!< 없음
	/// <summary>
	/// p40 through p30 take the implicit values 1 to 5 in declaration order, so p10 is 4 and p30 is
	/// 5. Their numeric order does not follow the number in the name.
	/// </summary>
	p40,
	p25,
	p20,
	p10,
	p30,

	/// <summary>
	/// The multiplier codes start again at an explicit 11, leaving 6 to 10 unassigned, so x2 to x8
	/// are 11 to 15. Up to five more p-codes can be added after p30 before they reach 11.
	/// </summary>
	x2 = 11,
	x3 = 12,
	x4 = 13,
	x6 = 14,
	x8 = 15,	
};

/// <summary>
/// NONE is 0, so default(RankingRunningState) is NONE rather than any of the commented states.
/// </summary>
public enum RankingRunningState
{
	NONE,
	LOCK,		// 아직 오픈되지 않음
	PLAY,		// 현재 진행 중
	REWARD,		// 끝났으나 랭킹 보상이 있음
}

public enum IAP_TYPE {
    BUNDLE,
    TIME_BUNDLE
};

public enum MARKET
{
	NONE,
	ANDROID,
	IOS,
	FACEBOOK,
	WECHAT,
}


public enum MailTypes
{
	LOCAL,
	SERVER,
	CDN,
}

internal enum NoneAreaItemKind
{
	RankingItem,
}

internal enum PAPER_STATE
{
	IDLE,
	ZOOM_IN,
	ZOOM_OUT,
	CHOICE,
	PLAY_BALL,
}


internal enum MENT_TYPE
{
	NORMAL,
	ALERT,
	HAPPY,
	ANGRY,
	MIS_SERVICE,
}


public enum LOCAL_PUSH
{
	FREE_TICKET,
	TAX,
}


/// <summary>
/// There is no NONE member, so default(Platforms) is GOOGLE. IOS is 1 here but 2 in MARKET.
/// </summary>
public enum Platforms
{
    GOOGLE,
    IOS,
    WEBGL,
    GAMEROOM,
    OSX
}



public enum MoneyTypes
{
	/// <summary>
	/// Because None is -1, default(MoneyTypes) or an unset field reads as Gem (0), not None. A
	/// field meant to hold no currency must be set to None explicitly. Coin is 1 and
	/// PARTICIPATION_TICKET is 7.
	/// </summary>
	None = -1,
	Gem = 0,//!< 큐브, 다이아, GEM            
	Coin,//!< 코인
	Ticket, //!< 티켓 

	Energy,
	Tiara,
    FreeEngrgy,
    Heart,
    PARTICIPATION_TICKET,
}     

public enum PetPlayTypes
{
    /// <summary>
    /// As with MoneyTypes, None is -1, so the default value is Willy_1000 (0). Looloo_FREE is 4.
    /// </summary>
    None = -1,

    Willy_1000,//!< 빌리 1000 코인
    Willy_5000,//!< 빌리 5000 코인
    Looloo_10000,//!< 루루 10000 코인
    Willy_FREE, //!< 빌리 프리타임 - 슬롯
    Looloo_FREE, //!< 루루 프리타임 - 슬롯
};     


 
public enum MC_MOTION
{
	NONE,
	HI_1,
	HI_2,
	WAIT_0,
	WAIT_1,
	WAIT_2,
	TOUCH,
	TOUCH_WAIT,
	IN,
	OUT,
	GOOD,
	BAD,
};




public enum RICE_PAN_MOTION
{
	NONE,
	WAIT,
	READY, 
	START,
	PLAY,
	DANGER,
	FAIL,
	FAIL_PLAY,
};


public enum LUCKMAN_MOTION
{
	NONE,
	WAIT,
	FREE,
	TOUCH,
};



public enum MASTER_STAGE_ICON_MOTION
{
	NONE,
	ON,
	OFF,
	ON_START, 
	OFF_LOCK,
    CHALLENGE
};


public enum REFEREE_MOTION
{
	NONE,
	START,
	WAIT,
	GOOD, 
	MISS,
	END,
};

/// <summary>
/// Has the same members in the same order as RICE_PAN_MOTION, so equal names have equal values, but
/// the two are distinct types and need a cast to convert.
/// </summary>
public enum KOREAN_PAN_MOTION
{
	NONE,
	WAIT,
	READY, 
	START,
	PLAY,
	DANGER,
	FAIL,
	FAIL_PLAY,	
};


public enum OKONOMOYAKI_MOTION
{
	NONE,
	START, 
	PLAY_1,
	ACTION,
	PLAY_2,
	DANGER,
	FAIL_START,
	FAIL,
};


/// <summary>
/// FAIL comes before FAIL_START here (6 and 7), the reverse of OKONOMOYAKI_MOTION, so code that
/// compares these motions by number cannot share ordering logic.
/// </summary>
public enum SEAFOOD_POT_MOTION
{
	NONE,
	WAIT,
	READY, 
	START,
	PLAY,
	DANGER,
	FAIL,
	FAIL_START,
};



/// <summary>
/// NOT_TIP is 0 and is the default.
/// </summary>
public enum MONEY_EFFECT
{
	NOT_TIP,
	TIP_50,
	TIP_100,
};




public enum NOODLE_MOTION
{
	NONE,
	READY,
	BOIL,
	COMPLETE,
	END,
};


public enum MONEY_MOTION
{
	NONE,
	START,
	WAIT,
	TOUCH,
	END,
};



public enum PIZZAFIREPOT_MOTION
{
	NONE,
	PLAY,
	FIRE,
};



public enum PASTAPAN_MOTION
{
	NONE,
	WAIT,
	READY,
	COOKING,
	COMPLETE,
	FAIL,
};


public enum RAMEN_NOODLE_MOTION
{
	NONE,
	WAIT,
	START,
	PLAY,
	END,
	COMPLETE,
};


public enum PAELLA_POT_MOTION
{
	NONE,
	START,
	PLAY_1,
	PLAY_2,
	END,
	DANGER,
	FAIL_START,
	FAIL,
};

public enum PAELLA_FIRE_MOTION
{
	NONE,
	ON,
	OFF,
};


public enum SEAFOOD_GRILL_MOTION
{
	NONE,
	START,
	PLAY_1,
	TRUN,
	PLAY_2,
	DANGER, 
	FAIL_START,
	FAIL,
};




public enum RAMUNESODA_MOTION
{
	NONE,
	WAIT,
	PLAY, 
	CATCH,
	LOCK,
};

public enum POWERBALL_MACHINE_MOTION
{
	NONE,
	IN,
	START,
	/// <summary>
	/// BALL_1 to BALL_4 are 3 to 6, so the ball index is the value minus 2.
	/// </summary>
	BALL_1,
	BALL_2,
	BALL_3,
	BALL_4,
	OUT,
};


public enum MASTER_MOTION
{
	NONE,
	BAD,
	GOOD,
	IDLE,
	MISS,
	NORMAL,
	STAND,
	TIME,
};


public enum SEAFOOD_SPINE_UI_MOTION
{
	NONE,
	ROCK,
	WAIT,
	CATCH,
	END,
};

public enum NORMA_MOTION
{
	NONE,	
	STAR_1,
	STAR_2,
	STAR_3,
	ANGRY,
	FAIL,
	FIGHTING,
	HELLO,
	REFER_0,
	REFER_1,
	REFER_2,
	REFER_3,
	SURSPISE,
	IDLE,
	ANGRY_IDLE,
	SURSPISE_IDLE,
	FIGHTING_IDLE,
	WEAR,
	CRY,
	EMBARRASSED,
	POKERFACE,
	SHY,
	TRICK,
}

public enum QUEST_ICON_MOTION
{
    	NONE,		
		PROCEEDING, 
		COMPLETE,
}

public enum QuestTriggerResult
{
	NoQuest,
	NotEnought,

	Complete,

	OtherQuest,
}

public enum BgmName
{
    None,
    INTRO,
    WORLD, 
    STAGE_NORMAL,
    STAGE_FEVER,
}

public enum ItemTypes
{
    None,

    Machine,//!< 머신 
    Product,//!< 재료 
    Bowl_Product,//!< 그릇 재료 
    Table,//!< 식탁 
    Bowl,//!< 그릇 
    Sauce,//!< 소스 

    Goods,//!< 굿즈 
    Interior,//!< 인테리어 

    Waste,//!< 쓰레기 
    Area,//!< 영역

	Customer, //!< 손님
};


/// <summary>
/// A parameterless callback. PopupCallBackFunc below has the same signature but is a separate
/// delegate type, so an instance of one cannot be assigned to the other without wrapping it.
/// </summary>
public delegate void NumberCallBackFunc();


/// <summary>
/// The member names match the prefixes of the InGameItems names (IT_, ITI_, ITR_).
/// </summary>
public enum ITEM
{
	IT,//!< 기본 
	ITI,//!< 인테리어 
	ITR,//!< 랜덤 
}


public enum InGameItems
{
    /// <summary>
    /// With None at -1, IT_0001 is 0 and IT_0063 is 62. In this group each value is one less than
    /// the digits in the name.
    /// </summary>
    None = -1,

    IT_0001,
    IT_0002,
    IT_0003,
    IT_0004,
    IT_0005,
    IT_0006,
    IT_0007,
    IT_0008,
    IT_0009,
    IT_0010,
    IT_0011,
    IT_0012,
    IT_0013,
    IT_0014,
    IT_0015,
    IT_0016,
    IT_0017,
    IT_0018,
    IT_0019,
    IT_0020,
    IT_0021,
    IT_0022,
    IT_0023,
    IT_0024,
    IT_0025,
    IT_0026,
    IT_0027,
    IT_0028,
    IT_0029,
    IT_0030,
    IT_0031,
    IT_0032,
    IT_0033,
    IT_0034,
    IT_0035,
    IT_0036,
    IT_0037,
    IT_0038,
    IT_0039,
    IT_0040,
    IT_0041,
    IT_0042,
    IT_0043,
    IT_0044,
    IT_0045,
    IT_0046,
    IT_0047,
    IT_0048,
    IT_0049,
    IT_0050,
    IT_0051,
    IT_0052,
    IT_0053,
    IT_0054,
    IT_0055,
    IT_0056,
    IT_0057,
    IT_0058,
    IT_0059,
    IT_0060,
    IT_0061,
    IT_0062,
    IT_0063,

    /// <summary>
    /// The count continues, so ITI_0001 is 63, ITI_0063 is 125 and ITR_0001 is 126. Adding an IT_
    /// member shifts every ITI_ and ITR_ value by one.
    /// </summary>
    ITI_0001, ITI_0002, ITI_0003, ITI_0004, ITI_0005, ITI_0006, ITI_0007, ITI_0008, ITI_0009, ITI_0010,
    ITI_0011, ITI_0012, ITI_0013, ITI_0014, ITI_0015, ITI_0016, ITI_0017, ITI_0018, ITI_0019, ITI_0020,
    ITI_0021, ITI_0022, ITI_0023, ITI_0024, ITI_0025, ITI_0026, ITI_0027, ITI_0028, ITI_0029, ITI_0030,
    ITI_0031, ITI_0032, ITI_0033, ITI_0034, ITI_0035, ITI_0036, ITI_0037, ITI_0038, ITI_0039, ITI_0040,
    ITI_0041, ITI_0042, ITI_0043, ITI_0044, ITI_0045, ITI_0046, ITI_0047, ITI_0048, ITI_0049, ITI_0050,
    ITI_0051, ITI_0052, ITI_0053, ITI_0054, ITI_0055, ITI_0056, ITI_0057, ITI_0058, ITI_0059, ITI_0060,
    ITI_0061, ITI_0062, ITI_0063, ITR_0001 
};



public delegate void PopupCallBackFunc();



public enum NOTICE_VIEW_TYPE
{
	ONCE,
	CHECK,
	ALWAYS,
}


public enum LocalMailChecker
{
	NEW,
	READ,
	REMOVE,
}


public enum LocalMailSendCase
{
	STAGE,
	FACEBOOK,
	ACHIVES,
}




public enum SKIN_LAYER
{	
	/// <summary>
	/// HAIR_BACK is explicitly 0 and the layers run to EFFECT at 9. The trailing notes give the
	/// name pattern for each layer.
	/// </summary>
	HAIR_BACK = 0, //hairback_NN;
	BODY, //body_NN;
	FACE, //face_NN
	EYE, //eye_NN
	HAT_BACK, //hatback_NN
	HAIR_FRONT, //hairfront_NN
	HAT_FRONT, //hatfront_NN
	DOLL, //doll
	ARM, //arm_NN
	EFFECT, //Effect
};




/// <summary>
/// MA_0001 to MA_0021 are 0 to 20, and MA_2001 follows directly as 21. The jump in the names is not
/// a jump in the values.
/// </summary>
public enum LocalMailID
{
	MA_0001,
	MA_0002,
	MA_0003,
	MA_0004,
	MA_0005,
	MA_0006,
	MA_0007,
	MA_0008,
	MA_0009,
	MA_0010,
	MA_0011,
	MA_0012,
	MA_0013,
	MA_0014,
	MA_0015,
	MA_0016,
	MA_0017,
	MA_0018,
	MA_0019,
	MA_0020,
	MA_0021,

	MA_2001,
	MA_2002,
	MA_2003,
	MA_2004,
	MA_2005,	
};


public enum PowerBallItems
{
	SPIN_COIN,
	SPIN_FREE,
	SPIN_TICKET,
	MATCH_1,
	MATCH_2,
	MATCH_3,
	MATCH_4,
}




public enum MentType
{
    None,
    Normal,
    Alert,
    Praise,
    Angry,
    Wrong,
};





public enum MachineItems
{
    None,

    /// <summary>
    /// With None at 0, M_1001 is 1. Groups differ in size (the 3000 group has three members, the
    /// 4000 group six), so no formula maps a name to its value.
    /// </summary>
    M_1001,
    M_1002,
    M_1003,
    M_1004,
 M_2001,
    M_2002,
    M_2003,
    M_2004,
 M_3001,
    M_3002,
    M_3003,
 M_4001,
    M_4002,
    M_4003,
    M_4004,
    M_4005,
    M_4006,
 M_5001,
    M_5002,
    M_5003,
 M_6001,
    M_6002,
    M_6003,
    M_6004,
    M_6005,
 M_7001,
    M_7002,
    M_7003,
    M_7004,
 M_8001,
    M_8002,
    M_8003,
    M_8004,
 M_9001,
    M_9002,
    M_9003,
    M_10001,
    M_10002,
    M_10003,
    M_10004,
    /// <summary>
    /// Declared in the order 11001, 11003, 11002, so the values are 41, 42 and 43. M_11003 is
    /// numerically below M_11002, and any code that sorts or iterates by value meets them in that
    /// order.
    /// </summary>
    M_11001, M_11003, M_11002,
M_12001,
    M_12002,
    M_12003,
    M_12004,
 M_13001,
    M_13002,
    M_13003,
    M_13004,
 M_14001,
    M_14002,
    M_14003,
    M_14004,
    M_14005,
 M_15001,
    M_15002,
    M_15003,
    M_15004,
 M_16001,
    M_16002,
    M_16003,
    M_16004,
 M_17001,
    M_17002,
    M_17003,
    M_17004,
 M_18001,
    M_18002,
    M_18003,
    M_18004,
 M_19001,
    M_19002,
    M_19003,
    M_19004,
 M_20001,
    M_20002,
    M_20003,
    M_20004,
 M_21001,
    M_21002,
    M_21003,
    M_21004,
    M_21005,
    M_21006,
    M_21007,
    M_21008,
};



public enum ProductItems
{
    None = 0,

    /// <summary>
    /// BP_1001 to BP_1016 are 1 to 16, then BP_4001 follows as 17, so BP_4007 is 23.
    /// </summary>
    BP_1001,
    BP_1002,
    BP_1003,
    BP_1004,
    BP_1005,
    BP_1006,
    BP_1007,
    BP_1008,
    BP_1009,
    BP_1010,
    BP_1011,
    BP_1012,
    BP_1013,
    BP_1014,
    BP_1015,
    BP_1016,
    BP_4001,
    BP_4002,
    BP_4003,
    BP_4004,
    BP_4005,
    BP_4006,
    BP_4007
};


public enum InteriorItems
{
    None = 0,
    /// <summary>
    /// Each group has six members starting at 1, so I_N00k equals (N-1)*6+k. For example, I_3002 is
    /// 2*6+2 = 14, and I_21006 is 126.
    /// </summary>
    I_1001,
    I_1002,
    I_1003,
    I_1004,
    I_1005,
    I_1006,
    I_2001,
    I_2002,
    I_2003,
    I_2004,
    I_2005,
    I_2006,
    I_3001,
    I_3002,
    I_3003,
    I_3004,
    I_3005,
    I_3006,
    I_4001,
    I_4002,
    I_4003,
    I_4004,
    I_4005,
    I_4006,
    I_5001,
    I_5002,
    I_5003,
    I_5004,
    I_5005,
    I_5006,
    I_6001,
    I_6002,
    I_6003,
    I_6004,
    I_6005,
    I_6006,
    I_7001,
    I_7002,
    I_7003,
    I_7004,
    I_7005,
    I_7006,
    I_8001,
    I_8002,
    I_8003,
    I_8004,
    I_8005,
    I_8006,
    I_9001,
    I_9002,
    I_9003,
    I_9004,
    I_9005,
    I_9006,
    I_10001,
    I_10002,
    I_10003,
    I_10004,
    I_10005,
    I_10006,
    I_11001,
    I_11002,
    I_11003,
    I_11004,
    I_11005,
    I_11006,
    I_12001,
    I_12002,
    I_12003,
    I_12004,
    I_12005,
    I_12006,
    I_13001,
    I_13002,
    I_13003,
    I_13004,
    I_13005,
    I_13006,
    I_14001,
    I_14002,
    I_14003,
    I_14004,
    I_14005,
    I_14006,
    I_15001,
    I_15002,
    I_15003,
    I_15004,
    I_15005,
    I_15006,
    I_16001,
    I_16002,
    I_16003,
    I_16004,
    I_16005,
    I_16006,
    I_17001,
    I_17002,
    I_17003,
    I_17004,
    I_17005,
    I_17006,
    I_18001,
    I_18002,
    I_18003,
    I_18004,
    I_18005,
    I_18006,
    I_19001,
    I_19002,
    I_19003,
    I_19004,
    I_19005,
    I_19006,
    I_20001,
    I_20002,
    I_20003,
    I_20004,
    I_20005,
    I_20006,
    I_21001,
    I_21002,
    I_21003,
    I_21004,
    I_21005,
    I_21006,

};

/// <summary>
/// Three separate delegate types with the same single bool parameter. A handler written for one
/// must be wrapped to be used as another.
/// </summary>
public delegate void MyFaceBookFunc(bool isResult);
public delegate void MyKakaoFunc(bool isResult);
public delegate void MyGooglePlayFunc(bool isResult);
