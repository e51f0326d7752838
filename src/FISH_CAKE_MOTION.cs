/// <summary>
/// Fish-cake motion states; NONE is zero, so it is the default value.
/// </summary>
public enum FISH_CAKE_MOTION
{
  NONE,
  START,
  PLAY,
  END_START,
  END_WAIT,
  CATCH,
}
