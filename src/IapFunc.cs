/*
 * Callback type that takes a SimpleJSON node and returns nothing.
 */
using SimpleJSON;

public delegate void IapFunc(JSONNode node);
