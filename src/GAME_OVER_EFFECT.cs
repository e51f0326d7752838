/// <summary>
/// Game-over effects: NONE at zero, then TIME_OVER at one and MISS_SERVICE at two.
/// </summary>
public enum GAME_OVER_EFFECT
{
  NONE,
  TIME_OVER,
  MISS_SERVICE,
}
