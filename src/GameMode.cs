/// <summary>
/// Game modes; NONE is set to -1, so NORMAL takes zero as the default.
/// </summary>
public enum GameMode
{
  NONE = -1,
  NORMAL,
  MASTER,
  RANKING,
}
