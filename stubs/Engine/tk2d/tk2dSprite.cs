// Stand-in for the 2D Toolkit sprite component: a tk2dBaseSprite; nothing is drawn.
public class tk2dSprite : tk2dBaseSprite
{
}
