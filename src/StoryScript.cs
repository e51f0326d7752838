using System;
using Kernys.Bson;

/// <summary>
/// One line of a story (language file, scenario.<story>.<n>): {charid, pos, stay, background,
/// face, text}. pos 0 is the left side; stay 1 keeps the speaker on screen for the next line; face
/// is the speaker's animation, which for the player's own character is a GuestFaceTypes name.
/// </summary>
public class StoryScript
{
	public GuestItems CharID { get; private set; }
	public int Pos { get; private set; }
	public bool Stay { get; private set; }
	public string Background { get; private set; }
	public string GuestFaceID { get; private set; }
	public GuestFaceTypes GuestFaceType { get; private set; }
	public string Text { get; private set; }

	public StoryScript(StoryTypes story, BSONObject bson)
	{
		CharID = (GuestItems)Enum.Parse(typeof(GuestItems), bson["charid"].stringValue);
		Pos = bson["pos"].int32Value;
		Stay = bson["stay"].int32Value != 0;
		Background = bson["background"].stringValue;
		GuestFaceID = bson["face"].stringValue;
		GuestFaceType = Enum.IsDefined(typeof(GuestFaceTypes), GuestFaceID)
			? (GuestFaceTypes)Enum.Parse(typeof(GuestFaceTypes), GuestFaceID) : GuestFaceTypes.idle;
		Text = bson["text"].stringValue;
	}
}
