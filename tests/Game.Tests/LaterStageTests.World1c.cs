// The later stages of the ramen shop, the korean kitchen, the ice cream parlour and the burger joint.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// Ramen stage 4: noodles boiled in the boiler's basket go into a bowl of stock, rice fried in a pan goes
		// onto a side plate, and the beer tap pours a beer by itself.
		[Fact]
		public void RamenShopStage4()
		{
			StartStage(9, 3, 4);
			play.Do("touch UI_S_9003", "drag UI_S_9011 M_9002_0", "touch UI_B_9001", "drag Soup B_9001", "touch UI_B_9002", "wait 7");
			ServeBoth(new[] { "drag M_9001/RamenNoodle_0/S_9004 B_9001", "drag B_9001 C_0001_Prefab", "drag B_0000 C_0001_Prefab" },
				new[] { "drag M_9002_0 B_9002", "drag B_9002 C_0001_Prefab" });
			EndStage(9, 4);
		}

		// Korean stage 4: bulgogi fried in a pan and a galbi grilled on a brazier go onto side plates, and the
		// black drink poured into a juicer fills a cup.
		[Fact]
		public void KoreanShopStage4()
		{
			StartStage(10, 3, 4);
			play.Do("drag UI_S_10013 M_10002_0", "drag UI_S_10019 M_10003_1", "drag KoreanSpineUI M_10004_0", "touch UI_B_10002", "wait 7",
				"drag M_10002_0 B_10002", "touch UI_B_10002", "drag S_10020 B_10002");
			ServeBoth(new[] { "drag B_10002 C_0001_Prefab", "drag B_10003 C_0001_Prefab" },
				new[] { "drag B_10002 C_0001_Prefab" });
			EndStage(10, 4);
		}

		// Ice cream stage 3: a scoop and the milk make a shake in the blender; the waffle iron bakes two waffles
		// into the holder, and a waffle with cream goes onto a waffle plate.
		[Fact]
		public void IcecreamShopStage3()
		{
			StartStage(11, 2, 3);
			play.Do("drag ScoopHolder M_11003_1", "touch M_11001", "touch UI_B_11003", "wait 7",
				"drag S_11011 M_11002_1", "drag S_11018 M_11002_1", "touch M_11001", "wait 2",
				"drag WaffleHolder B_11003", "drag S_11030 B_11003", "wait 4");
			ServeBoth(new[] { "drag B_0000 C_0001_Prefab" },
				new[] { "drag B_11003 C_0001_Prefab" });
			EndStage(11, 3);
		}

		// Burger stage 4: a patty from the grill and bacon fried in a pan go onto a bun, the drink machine turns a
		// side into a combo, and the fryer plates fries on the fries tables.
		[Fact]
		public void BurgerJointStage4()
		{
			StartStage(12, 3, 4);
			play.Do("drag UI_S_12001 M_12001_1", "drag UI_S_12011 M_12002_0", "touch M_12003", "drag UI_S_12018 M_12004_0",
				"touch UI_B_12001", "wait 8", "drag M_12001_1/S_12002 B_12001", "drag M_12002_0 B_12001");
			ServeBoth(new[] { "drag B_12001 C_0001_Prefab", "drag B_12003 C_0001_Prefab" },
				new[] { "drag B_12002 C_0001_Prefab" });
			EndStage(12, 4);
		}
	}
}
