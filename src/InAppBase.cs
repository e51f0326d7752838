using UnityEngine;


/// <summary>
/// Holds the data for one in-app purchase.
/// </summary>
public class InAppPurchaseInfo
{
    public string m_PayLoad;//결재시에 변조 방지 코드
    public string m_Code;//인앱해당 아이템 코드
    public MoneyTypes m_Type;//인앱해당 아이템 타입
}

public enum CAN_MOTION
{
    NONE        = 0,
    WAIT        = 1,
    TOUCH       = 2,
    GET         = 3,
};       

public enum FREE_TICKET_MOTION
{
    NONE        = 0,
    WAIT        = 1,
    TOUCH       = 2,
};   

public delegate void CallbackTWNotice();
