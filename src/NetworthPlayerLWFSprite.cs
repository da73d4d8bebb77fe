/*
 * Fixes the generic LWFSprite to the NetworkPlayerAnim clip set.
 */
using UnityEngine;

public class NetworthPlayerLWFSprite : LWFSprite<NetworkPlayerAnim> {
}
