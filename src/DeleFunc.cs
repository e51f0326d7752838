/// <summary>
/// Called with a request once its answer has arrived.
/// </summary>
public delegate void DeleFunc(Request req);
