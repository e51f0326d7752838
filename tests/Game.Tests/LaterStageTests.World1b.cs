// The later stages of the donut shop, the chinese kitchen, the curry house and the taco stand (A_0005 to
// A_0008), and a master round of one of them.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		[Fact]
		public void DonutShopStage3()
		{
			play.EnterStageMap(5, won: 2);
			play.Do("touch Stage_3", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			play.Do("touch M_5003", "wait 6", "drag B_0000 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("wait 6", "drag M_5002/B_0000 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Console.WriteLine(play.Tail());
		}

		[Fact]
		public void ChineseKitchenStage3()
		{
			play.EnterStageMap(6, won: 2);
			play.Do("touch Stage_3", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			play.Do("drag B_0000 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("drag UI_S_6013 DimsumSlot", "wait 8", "touch M_6003", "wait 7");
			Dump();
			play.Do("drag B_0000 C_0001_Prefab", "drag DimsumSlot/B_0000 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Console.WriteLine(play.Tail());
		}

		[Fact]
		public void CurryHouseStage3()
		{
			play.EnterStageMap(7, won: 2);
			play.Do("touch Stage_3", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			play.Do("touch M_7003", "wait 7", "touch UI_B_7002", "drag RiceBasket B_7002", "drag UI_S_7013 B_7002");
			Dump();
			play.Do("drag B_7002 C_0001_Prefab", "drag B_0000 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("wait 6", "drag M_7004/B_0000 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Console.WriteLine(play.Tail());
		}

		[Fact]
		public void TacoStandStage3()
		{
			play.EnterStageMap(8, won: 2);
			play.Do("touch Stage_3", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			play.Do("drag BeerFrige M_8004/B_8005", "drag M_8004/B_8005 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("touch M_8002", "touch UI_B_8001", "touch UI_B_8004", "drag NachoBasket B_8004", "wait 8",
				"drag S_8008 B_8001", "drag UI_S_8009 B_8001");
			Dump();
			play.Do("drag B_8001 C_0001_Prefab", "drag B_8004 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Console.WriteLine(play.Tail());
		}

		static void Dump()
		{
			foreach (GameObject o in Engine.Objects)
				if (o.activeInHierarchy && (o.name.Contains("B_") || o.name.Contains("M_") || o.name.Contains("C_0001")))
					Console.WriteLine("OBJ " + Player.Program.PathOf(o.transform) + " " + o.transform.position);
		}
	}
}
