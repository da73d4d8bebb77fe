/// <summary>
/// The ten businesses, numbered from 1 (ImprovementInfo reads slot ID - 1). Names are used in
/// icon keys such as ThisBuildingCost_Business3.
/// </summary>
public enum BusinessID {
	Business1 = 1,
	Business2 = 2,
	Business3 = 3,
	Business4 = 4,
	Business5 = 5,
	Business6 = 6,
	Business7 = 7,
	Business8 = 8,
	Business9 = 9,
	Business10 = 10,
}
