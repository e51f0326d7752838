/// <summary>
/// Enum with a single member, FoodTruckUI, whose underlying value is zero.
/// </summary>
public enum SPRITE_UI
{
	FoodTruckUI,
}
