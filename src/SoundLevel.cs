/// <summary>
/// Volume settings 0..3. Names are also the audio mixer snapshot names.
/// </summary>
public enum SoundLevel {
	Mute = 0,
	Low = 1,
	Medium = 2,
	High = 3,
}
