/// <summary>
/// Ice motion states; NONE is zero, then WAIT, PLAY and COMPLETE, and CATCH is four.
/// </summary>
public enum ICE_MOTION
{
  NONE,
  WAIT,
  PLAY,
  COMPLETE,
  CATCH,
}
