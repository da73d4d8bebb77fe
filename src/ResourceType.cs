/// <summary>
/// Currencies named in analytics events.
/// </summary>
public enum ResourceType {
	Diamond,
}
