/// <summary>
/// Specializes the generic LWF sprite to the player's animation set, PlayerAnimations.
/// </summary>
public class PlayerLWFSprite : LWFSprite<PlayerAnimations> {
}
