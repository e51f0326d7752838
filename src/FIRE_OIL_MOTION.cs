/// <summary>
/// Motion states for fire oil, running from NONE at zero to END at five.
/// </summary>
public enum FIRE_OIL_MOTION
{
  NONE,
  READY,
  START,
  WAIT,
  CATCH,
  END,
}
