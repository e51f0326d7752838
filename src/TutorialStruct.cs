using Kernys.Bson;

/// <summary>
/// One step of a tutorial (language file, tuto and ui_tuto): {type?, pos?, text?, button?}. type
/// is a TutorialTypes number, pos a TutorialCharPos number; button names the object the step
/// waits for. A missing field reads as 0 or "".
/// </summary>
public class TutorialStruct
{
	public TutorialTypes Type { get; private set; }
	public TutorialCharPos Pos { get; private set; }
	public string Text { get; private set; }
	public string Button { get; private set; }

	public TutorialStruct(BSONObject node)
	{
		Type = node.ContainsKey("type") ? (TutorialTypes)node["type"].int32Value : TutorialTypes.Ment;
		Pos = node.ContainsKey("pos") ? (TutorialCharPos)node["pos"].int32Value : TutorialCharPos.Left;
		Text = node.ContainsKey("text") ? node["text"].stringValue : string.Empty;
		Button = node.ContainsKey("button") ? node["button"].stringValue : string.Empty;
	}
}
