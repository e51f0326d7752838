/// <summary>
/// Hash item keys, from AREAS at zero to MASTERMODEPLAYDATE at eight.
/// </summary>
public enum HashItems
{
  AREAS,
  USER,
  QUEST,
  MAILBOX,
  POSTBOX,
  STAGES,
  MSTAGES,
  ITEMS,
  MASTERMODEPLAYDATE,
}
