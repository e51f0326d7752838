/// <summary>
/// Friends popup kinds; MAX equals four, the count of the kinds before it.
/// </summary>
public enum FriendsPopupKind
{
  GIFT_SEND,
  GIFT_RECEIVE,
  INVITE,
  COMPETITION,
  MAX,
}
