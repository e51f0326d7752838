/*
 * Static class of string constants for game service IDs, one per achievement plus one event, so
 * callers refer to names instead of literal ID strings.
 */
using GPGSIds;

namespace GPGSIds
{
	/// <summary>
	/// Being const, each value is copied into calling code at compile time, so a changed string
	/// reaches another assembly only after that assembly is recompiled.
	/// </summary>
	public static class Achievements
	{
		/// <summary>
		/// Twelve names form normal-mode and master-mode clear pairs, such as this one with
		/// achievement_chinese_house_master_mode_clear further down, while seven achievements stand
		/// alone; declaration order has no effect on any value, and pair members are not kept
		/// together.
		/// </summary>
		public const string achievement_chinese_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_01";
		public const string achievement_goddess_of_fortune = "ACHIEVEMENT_ID_PLACEHOLDER_02";
		public const string achievement_sushi_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_03";
		public const string achievement_mexican_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_04";
		public const string achievement_good_friends = "ACHIEVEMENT_ID_PLACEHOLDER_05";
		public const string achievement_a_fashionable_chef = "ACHIEVEMENT_ID_PLACEHOLDER_06";
		public const string achievement_coffee_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_07";
		public const string achievement_pasta_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_08";
		public const string achievement_grill_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_09";
		public const string achievement_omg = "ACHIEVEMENT_ID_PLACEHOLDER_10";
		public const string achievement_reward_watching_advertising = "ACHIEVEMENT_ID_PLACEHOLDER_11";
		public const string achievement_doughnut_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_12";
		public const string achievement_coffee_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_13";
		public const string achievement_curry_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_14";
		public const string achievement_chinese_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_15";
		public const string achievement_pasta_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_16";
		public const string achievement_nice_item = "ACHIEVEMENT_ID_PLACEHOLDER_17";
		/// <summary>
		/// The only event ID in the class: its value carries the EVENT prefix, while the other 31
		/// constants carry the ACHIEVEMENT prefix.
		/// </summary>
		public const string event_quest_end = "EVENT_ID_PLACEHOLDER_01";
		public const string achievement_grill_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_18";
		public const string achievement_puppy_willie = "ACHIEVEMENT_ID_PLACEHOLDER_19";
		public const string achievement_doughnut_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_20";
		public const string achievement_sushi_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_21";
		public const string achievement_mexican_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_22";
		public const string achievement_curry_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_23";
		public const string achievement_ramen_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_24";
		public const string achievement_ramen_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_25";
		public const string achievement_korean_house_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_26";
		public const string achievement_korean_house_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_27";
		/// <summary>
		/// Truck entries follow the same normal and master pairing as the house entries, with each
		/// master-mode constant declared before its normal-mode partner.
		/// </summary>
		public const string achievement_icecream_truck_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_28";
		public const string achievement_icecream_truck_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_29";
		public const string achievement_burger_truck_master_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_30";
		public const string achievement_burger_truck_normal_mode_clear = "ACHIEVEMENT_ID_PLACEHOLDER_31";
	}
}
