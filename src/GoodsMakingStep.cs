/// <summary>
/// Making steps; FAIL is zero, STEP1 to STEP5 are one to five, COMPLATE is six.
/// </summary>
internal enum GoodsMakingStep
{
  FAIL,
  STEP1,
  STEP2,
  STEP3,
  STEP4,
  STEP5,
  COMPLATE,
}
