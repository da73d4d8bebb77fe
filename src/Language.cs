/// <summary>
/// Languages of the string tables, one column each.
/// </summary>
public enum Language {
	English = 0,
	Chinese = 1,
}
