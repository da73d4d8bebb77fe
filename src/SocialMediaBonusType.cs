/// <summary>
/// Social media bonuses; the number is the slot in GameModel.socialMediaBonuses.
/// </summary>
public enum SocialMediaBonusType {
	Facebook = 0,
	Twitter = 1,
}
