/// <summary>
/// How an Android purchase is paid (Network.GetAndroidPaymentType): GLOBAL is the Google Play
/// store, WECHAT is WeChat Pay (China without Google Play services), NONE means no way to pay.
/// </summary>
public enum ANDROID_PAYMENT_TYPE
{
	NONE,
	GLOBAL,
	WECHAT,
}
