// Stands in for the PathologicalGames (PoolManager) package. The game only imports the namespace
// (`using PathologicalGames;`) and calls nothing in it; a namespace exists in a referenced assembly only
// through a type, so this one empty class is the whole stand-in.
namespace PathologicalGames
{
	public static class PoolManager { }
}
