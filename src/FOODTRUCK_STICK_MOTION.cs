/// <summary>
/// Stick motion states, running from NONE at zero to FAIL at five.
/// </summary>
public enum FOODTRUCK_STICK_MOTION
{
  NONE,
  START,
  PLAY,
  DANGER,
  FAIL_START,
  FAIL,
}
