/// <summary>
/// Clip playing of the state machine: the character's layers play the same clip together.
/// </summary>
public partial class PlayerAnimationStateMachine
{
    /// <summary>
    /// Plays the clip on the character, on its back layer and on the money sprite chosen for the
    /// state, so the three stay in step. Only playerSprite's completion releases the queue loop.
    /// The stretched tween poses go to playerSprite alone and do not come through here.
    /// </summary>
    void PlayAnimation(PlayerAnimations animation, LWFAnimationClipType type)
    {
        playerSprite.PlayAnimation(animation, type, 0);

        if (playerSpriteBack != null)
        {
            playerSpriteBack.PlayAnimation(animation, type, 0);
        }

        if (selectedMoneySprite != null)
        {
            selectedMoneySprite.PlayAnimation(animation, type, 0);
        }
    }
}
