/// <summary>
/// Tabs of the HUD menu bar; Closed when no tab is open.
/// </summary>
public enum Tab {
	Closed = 0,
	Perks,
	Techs,
}
