// The later stages of the donut shop, the chinese kitchen, the curry house and the taco stand (A_0005 to
// A_0008), each played with the machines its later stages open.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// The donut shop's stage 3: a press on the muffin oven bakes muffins onto their tables, one to the
		// second guest; the coffee machine's cup to the first.
		[Fact]
		public void DonutShopStage3ServesAMuffinAndACoffee()
		{
			StartStage(5, 2, 3);
			ServeBoth(new[] { "touch M_5003", "wait 6", "drag B_0000 C_0001_Prefab" },
				new[] { "drag M_5002/B_0000 C_0001_Prefab" });
			EndStage(5, 3, 10);
		}

		// The chinese kitchen's stage 3: a kettle's tea to the second guest; the first gets a roast duck from
		// the oven and dim sum steamed in a basket of the steamer.
		[Fact]
		public void ChineseKitchenStage3ServesTeaDuckAndDimSum()
		{
			StartStage(6, 2, 3);
			ServeBoth(new[] { "drag B_0000 C_0001_Prefab" },
				new[] { "drag UI_S_6013 DimsumSlot", "wait 8", "touch M_6003", "wait 7", "drag B_0000 C_0001_Prefab",
				"drag DimsumSlot/B_0000 C_0001_Prefab" });
			EndStage(6, 3, 15);
		}

		// The curry house's stage 3: the second guest gets samosas from the fryer and a plate on the side table
		// with the cooker's rice and curry; the first a lassi from a mixer.
		[Fact]
		public void CurryHouseStage3ServesSamosasCurryRiceAndLassi()
		{
			StartStage(7, 2, 3);
			ServeBoth(new[] { "touch M_7003", "wait 7", "touch UI_B_7002", "drag RiceBasket B_7002", "drag UI_S_7013 B_7002",
				"drag B_7002 C_0001_Prefab", "drag B_0000 C_0001_Prefab" },
				new[] { "drag M_7004/B_0000 C_0001_Prefab" });
			EndStage(7, 3, 30);
		}

		// The taco stand's stage 3: a beer from the fridge into a mixer's glass for the second guest; the first
		// gets a taco with the fryer's potatoes and a dish of nachos from the nacho box.
		[Fact]
		public void TacoStandStage3ServesAMicheladaAPotatoTacoAndNachos()
		{
			StartStage(8, 2, 3);
			ServeBoth(new[] { "drag BeerFrige M_8004/B_8005", "drag M_8004/B_8005 C_0001_Prefab" },
				new[] { "touch M_8002", "touch UI_B_8001", "touch UI_B_8004", "drag NachoBasket B_8004", "wait 8",
				"drag S_8008 B_8001", "drag UI_S_8009 B_8001", "drag B_8001 C_0001_Prefab", "drag B_8004 C_0001_Prefab" });
			EndStage(8, 3, 55);
		}
	}
}
