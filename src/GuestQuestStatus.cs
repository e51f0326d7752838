/// <summary>
/// Quest status with set values; NoQuest is -1, which keeps it apart from None at zero.
/// </summary>
public enum GuestQuestStatus
{
  NoQuest = -1,
  None = 0,
  NotEnought = 1,
  Complete = 2,
}
