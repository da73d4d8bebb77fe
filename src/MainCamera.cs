using UnityEngine;

/// <summary>
/// The scene's main camera, through which touches on the screen are placed in the world.
/// </summary>
public class MainCamera : Singleton<MainCamera>
{
    public Camera camera;
}
