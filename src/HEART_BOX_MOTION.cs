/// <summary>
/// Heart-box motion states, from NONE at zero to COMPLETE at four.
/// </summary>
public enum HEART_BOX_MOTION
{
  NONE,
  WAIT,
  START,
  PLAY,
  COMPLETE,
}
