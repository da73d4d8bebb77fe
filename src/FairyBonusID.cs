/// <summary>
/// Identifies a fairy bonus; the game names no value.
/// </summary>
public enum FairyBonusID {
}
