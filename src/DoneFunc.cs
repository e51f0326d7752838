using SimpleJSON;

/// <summary>
/// Called with a request's "output" and its result code.
/// </summary>
public delegate void DoneFunc(JSONNode output, Errors error);
