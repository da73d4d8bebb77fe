/// <summary>
/// Looping background sounds. Each name would be a clip name under Resources/Audio/AmbientSounds/;
/// the game names none.
/// </summary>
public enum AmbientEnum {
}
