/// <summary>
/// Diamond packs on sale, smallest first. Names are the store product-id tails; 0..5 are walked in
/// order to find the first pack that is enough.
/// </summary>
public enum IAPItem {
	diamonds1 = 0,
	diamonds2 = 1,
	diamonds3 = 2,
	diamonds4 = 3,
	diamonds5 = 4,
	diamonds6 = 5,
}
