/// <summary>
/// Goods types: None at zero, then Combine at one and Completion at two.
/// </summary>
public enum GoodsType
{
  None,
  Combine,
  Completion,
}
