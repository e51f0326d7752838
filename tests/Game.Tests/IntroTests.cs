// The second world's intro: a tap advances a cut (its text fades in by a tween) and the end of the last
// cut's Spine animation leaves for the second world.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class IntroTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		[Fact]
		public void TapAdvancesTheCutAndTheLastAnimationLeaves()
		{
			play.SignUp();
			Extern.GoScene(SCENE.SECOND_INTRO, SCENE.FIRST_WORLD);
			play.Do("wait 0.6");
			Assert.Equal("SECOND_INTRO", Engine.CurrentScene);
			Assert.True(play.Shows("A new world is waiting."));

			play.Do("touch IntroText", "wait 0.5");
			Assert.True(play.Shows("Its guests want new dishes."));
			Assert.Equal("SECOND_INTRO", Engine.CurrentScene);

			Assert.True(Play.RunUntil(() => Engine.CurrentScene == "SECOND_WORLD", 3f));
			Assert.True(GameSetting.Instance.AlertMsgOfSecondWorld);
		}
	}
}
