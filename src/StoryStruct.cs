using System;
using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One story of the scenario data (scenario.story): {id, episode, prev_story, title, open_tip,
/// illust_full?, illust_thumnail?, illust_msg1?, illust_msg2?}. title, open_tip and the illust
/// messages are keys into the language messages. STATUS comes from the server; until then the
/// story is locked (NONE).
/// </summary>
public class StoryStruct
{
	public StoryTypes ID { get; private set; }
	public EpisodeTypes Episode { get; private set; }
	public StoryTypes PrevStroy { get; private set; }
	public string Title { get; private set; }
	public string OpenTip { get; private set; }
	public string IllustFull { get; private set; }
	public string IllustThumnail { get; private set; }
	public string IllustMsg1 { get; private set; }
	public string IllustMsg2 { get; private set; }
	public StoryStatus STATUS { get; set; }

	public StoryStruct(BSONObject bson, Dictionary<string, List<string>> text)
	{
		ID = (StoryTypes)Enum.Parse(typeof(StoryTypes), bson["id"].stringValue);
		Episode = (EpisodeTypes)Enum.Parse(typeof(EpisodeTypes), bson["episode"].stringValue);
		PrevStroy = (StoryTypes)Enum.Parse(typeof(StoryTypes), bson["prev_story"].stringValue);
		Title = Msg(bson, "title", text);
		OpenTip = Msg(bson, "open_tip", text);
		IllustFull = bson.ContainsKey("illust_full") ? bson["illust_full"].stringValue : string.Empty;
		IllustThumnail = bson.ContainsKey("illust_thumnail") ? bson["illust_thumnail"].stringValue : string.Empty;
		IllustMsg1 = Msg(bson, "illust_msg1", text);
		IllustMsg2 = Msg(bson, "illust_msg2", text);
		STATUS = StoryStatus.NONE;
	}

	//	The first message of the key the field names; "" when the field is absent.
	static string Msg(BSONObject bson, string field, Dictionary<string, List<string>> text)
	{
		if (!bson.ContainsKey(field))
			return string.Empty;
		string key = bson[field].stringValue;
		return text.ContainsKey(key) ? text[key][0] : key;
	}
}
