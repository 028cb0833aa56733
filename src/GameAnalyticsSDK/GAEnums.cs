/*
 * Enum values passed to the analytics SDK; each uses Undefined as its zero default.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined = 0,
		Source,
		Sink
	}

	public enum GAProgressionStatus
	{
		Undefined = 0,
		Start,
		Complete,
		Fail
	}

	public enum GAGender
	{
		Undefined = 0,
		male,
		female
	}

	public enum GAErrorSeverity 
	{
		Undefined = 0,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}
