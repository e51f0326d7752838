/// <summary>
/// Effect identifiers; None is zero, then four effect entries valued one to four.
/// </summary>
public enum FX_Effect
{
  None,
  FX_B_1001,
  FX_B_1002,
  FX_B_1003,
  FX_B_1004,
}
