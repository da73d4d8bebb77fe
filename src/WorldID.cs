/// <summary>
/// The three worlds. The number is the slot in the per-world arrays and the world number sent to
/// the server; the name is the local save file name (World1.adat).
/// </summary>
public enum WorldID {
	World1 = 0,
	World2 = 1,
	World3 = 2,
}
