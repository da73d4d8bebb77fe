/*
 * Ties the generic LWFSprite base to WarNewsAnimations, adding no members.
 */
using UnityEngine;
public class WarNewsLWFSprite : LWFSprite<WarNewsAnimations>
{
}
