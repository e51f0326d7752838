/// <summary>
/// Called when the notices are done.
/// </summary>
public delegate void CallbackNotice();
