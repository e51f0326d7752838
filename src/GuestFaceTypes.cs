/// <summary>
/// Guest face types; idle is zero, so it is the default value.
/// </summary>
public enum GuestFaceTypes
{
  idle,
  pokerface,
  star2,
  angry,
  cry,
  surprised,
}
