/*
 * Fixes the generic LWFSprite to the NetworkEffectAnim clip set.
 */
using UnityEngine;

public class NetworthEffectLWFSprite : LWFSprite<NetworkEffectAnim> {
}
