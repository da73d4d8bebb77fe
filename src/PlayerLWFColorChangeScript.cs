/// <summary>
/// Binds the generic LWF color-change behaviour to the player's LWF sprite type.
/// </summary>
public class PlayerLWFColorChangeScript : LWFColorChangeScript<PlayerLWFSprite> {
}
