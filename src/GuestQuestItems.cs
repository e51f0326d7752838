/// <summary>
/// Guest quest items; None is zero, and GQ_1001 to GQ_1024 take the values one through twenty-four
/// in order.
/// </summary>
public enum GuestQuestItems
{
  None,
  GQ_1001,
  GQ_1002,
  GQ_1003,
  GQ_1004,
  GQ_1005,
  GQ_1006,
  GQ_1007,
  GQ_1008,
  GQ_1009,
  GQ_1010,
  GQ_1011,
  GQ_1012,
  GQ_1013,
  GQ_1014,
  GQ_1015,
  GQ_1016,
  GQ_1017,
  GQ_1018,
  GQ_1019,
  GQ_1020,
  GQ_1021,
  GQ_1022,
  GQ_1023,
  GQ_1024,
}
