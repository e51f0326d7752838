using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A mail the operators sent (a post of gift.post_list): {post_id, title, content, language?,
/// expire_date, order_id?, icon, reward: [{type, value}]}. type is a MoneyTypes number; language
/// is the SystemLanguageEx name the text is written in, the player's language when absent.
/// </summary>
public class OperaterMail
{
	public string post_id;
	public string title;
	public string content;
	public SystemLanguageEx m_languageType;
	public DateTime expire_date;
	public string order_id;
	public bool isNew = true;
	public List<KeyValuePair<MoneyTypes, int>> reward_list = new List<KeyValuePair<MoneyTypes, int>>();
	int m_Icon;

	public OperaterMail(JSONNode post)
	{
		post_id = post["post_id"].Value;
		title = post["title"].Value;
		content = post["content"].Value;
		string lang = post["language"].Value;
		m_languageType = Enum.IsDefined(typeof(SystemLanguageEx), lang)
			? (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), lang) : Config.Instance.LANGUAGE;
		expire_date = DateTime.Parse(post["expire_date"].Value);
		order_id = post["order_id"].Value;
		m_Icon = post["icon"].AsInt;
		JSONArray reward = post["reward"] as JSONArray;
		for (int i = 0; reward != null && i < reward.Count; i++)
		{
			reward_list.Add(new KeyValuePair<MoneyTypes, int>((MoneyTypes)reward[i]["type"].AsInt, reward[i]["value"].AsInt));
		}
	}

	/// <summary>
	/// The icon sprite is "icon_" + this number.
	/// </summary>
	public int GetIconIndex()
	{
		return m_Icon;
	}

	/// <summary>
	/// A mail with several rewards shows a box, not one amount.
	/// </summary>
	public bool IsBoxIcon()
	{
		return reward_list.Count > 1;
	}

	public int GetEnergyCount()
	{
		int count = 0;
		foreach (KeyValuePair<MoneyTypes, int> reward in reward_list)
		{
			if (reward.Key == MoneyTypes.Energy)
				count += reward.Value;
		}
		return count;
	}
}
