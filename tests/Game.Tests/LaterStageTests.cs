// The later normal stages and the master stages of each restaurant, from the program's start: a new guest
// is given what earlier play would have left (Play.EnterStageMap: the stages before won), starts the stage
// on the stage map and plays it by drag and drop to its result, with the machines that stage opens. The
// restaurants' cases are in the files LaterStageTests.*.cs.
using System;

namespace Game.Tests
{
	public partial class LaterStageTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}
	}
}
