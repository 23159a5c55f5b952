namespace FocusGroupEnums
{
	/// <summary>
	/// The kinds of event that the game records for the study of how players play; each is sent
	/// by name as the analytics event's "Type".
	/// </summary>
	public enum AnalyticsEventType
	{
		Game,
		Social,
		Menu,
		Purchase,
		Level,
	}
}
