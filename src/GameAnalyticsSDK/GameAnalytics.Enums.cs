/*
 * Progression, error severity, resource flow and gender codes; each enum starts at Undefined, its
 * default value.
 */
using GameAnalyticsSDK;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}
	public enum GAGender
	{
		Undefined,
		male,
		female
	}
}
