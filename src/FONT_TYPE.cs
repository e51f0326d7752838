/// <summary>
/// Font choices; None is zero, followed by five named font types.
/// </summary>
public enum FONT_TYPE
{
  None,
  NANUMGOTHICBOLD,
  CHILDREN_DAY_M,
  MARUFOPRO,
  NOTOSANSTHAI,
  NOTOSANSKRMEDIUM,
}
