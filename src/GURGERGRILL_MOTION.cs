/// <summary>
/// Grill motion states; eight values, from NONE at zero to FAIL at seven.
/// </summary>
public enum GURGERGRILL_MOTION
{
  NONE,
  START,
  PLAY_1,
  TURN,
  PLAY_2,
  DANGER,
  FAIL_START,
  FAIL,
}
