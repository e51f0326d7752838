using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Shows the rewards a slot or popup just gave as "+N" effects above its object: the rewards are
/// gathered with SetReward or SetRewardInfo (a server answer's user.add_*), then RunRewardEffect
/// shows them.
/// </summary>
public class CommonMoneyFxCtrl : MonoBehaviour
{
	const float EFFECT_HEIGHT = 70f;

	List<RewardStruct> m_Rewards = new List<RewardStruct>();

	public void SetReward(MoneyTypes type, int value)
	{
		if (value > 0)
			m_Rewards.Add(new RewardStruct((int)type, value));
	}

	public void SetRewardInfo(JSONNode response)
	{
		SetReward(MoneyTypes.Gem, response["user"]["add_gem"].AsInt);
		SetReward(MoneyTypes.Coin, response["user"]["add_coin"].AsInt);
		SetReward(MoneyTypes.Ticket, response["user"]["add_ticket"].AsInt);
		SetReward(MoneyTypes.Tiara, response["user"]["add_tiara"].AsInt);
		SetReward(MoneyTypes.Energy, response["user"]["add_energy"].AsInt);
	}

	public void RunRewardEffect()
	{
		for (int i = 0; i < m_Rewards.Count; i++)
		{
			Vector3 pos = new Vector3(0f, EFFECT_HEIGHT * (i + 1), 0f);
			GameExtern.Instance.CreateInGameMoneyEffect(m_Rewards[i].Type, m_Rewards[i].Value, pos, transform);
		}
		if (m_Rewards.Count > 0)
			Sound.Play(SND.MONEY_GET_SND);
		m_Rewards.Clear();
	}
}
