/// <summary>
/// In-game event states: NONE, RUNNING and REWARD, valued zero to two.
/// </summary>
public enum INGAME_EVENT_STATE
{
  NONE,
  RUNNING,
  REWARD,
}
