/// <summary>
/// None is 0, no episode. Other names are the scenario data's episode ids.
/// </summary>
public enum EpisodeTypes
{
	None,
	EP_0001,
}
