/*
 * Switches the scene's world look. For each WorldID it turns on one ground top and bottom pair,
 * tints the sky overlay, and turns on one sun, rays and moon set while turning the others off:
 * circle for world 1, square for world 2, triangle for world 3. Any other WorldID gets the world 1
 * look. The change is applied on each game load through a GameController handler attached in Awake
 * and detached in OnDestroy.
 */
using UnityEngine;

public class WorldCustomizerScript : MonoBehaviour {

	public GameObject groundTop1;
	public GameObject groundBottom1;
    public GameObject  groundTop2;
    public GameObject  groundBottom2;
	public GameObject groundTop3;
	public GameObject groundBottom3;
    
    public GameObject SkyOverlay;
    public Color WorldSkyColor1;
    public Color WorldSkyColor2;
    public Color WorldSkyColor3;
	public GameObject SunCircle;
	public GameObject SunCircleRays;
    public GameObject MoonCircle;
    public GameObject SunSquare;
	public GameObject SunSquareRays;
    public GameObject MoonSquare;
    public GameObject SunTriangle;
	public GameObject SunTriangleRays;
    public GameObject MoonTriangle;
    
	/// <summary>
	/// Every branch sets all six ground objects, all nine sun and moon objects and the sky color,
	/// so the result never depends on which world was shown before.
	/// </summary>
	public void ChangeToWorldVisual(WorldID worldNum) {
		if (worldNum == WorldID.World1) {
			groundTop1.SetActive(true);
			groundBottom1.SetActive(true);
			groundTop2.SetActive(false);
			groundBottom2.SetActive(false);
			groundTop3.SetActive(false);
			groundBottom3.SetActive(false);
			
			// SkyOverlay must carry a tk2dSprite, whose color is set directly on each call.
			SkyOverlay.GetComponent<tk2dSprite>().color = WorldSkyColor1;

            SunCircle.SetActive(true);
            SunCircleRays.SetActive(true);
            MoonCircle.SetActive(true);
            SunSquare.SetActive(false);
            SunSquareRays.SetActive(false);
            MoonSquare.SetActive(false);
            SunTriangle.SetActive(false);
            SunTriangleRays.SetActive(false);
            MoonTriangle.SetActive(false);
		}
		else if (worldNum == WorldID.World2) {
			groundTop1.SetActive(false);
			groundBottom1.SetActive(false);
            groundTop2.SetActive(true);
            groundBottom2.SetActive(true);
			groundTop3.SetActive(false);
			groundBottom3.SetActive(false);
			
			SkyOverlay.GetComponent<tk2dSprite>().color = WorldSkyColor2;

            SunCircle.SetActive(false);
            SunCircleRays.SetActive(false);
            MoonCircle.SetActive(false);
            SunSquare.SetActive(true);
            SunSquareRays.SetActive(true);
            MoonSquare.SetActive(true);
            SunTriangle.SetActive(false);
            SunTriangleRays.SetActive(false);
            MoonTriangle.SetActive(false);
		}
		else if (worldNum == WorldID.World3) {
			groundTop1.SetActive(false);
			groundBottom1.SetActive(false);
            groundTop2.SetActive(false);
            groundBottom2.SetActive(false);
			groundTop3.SetActive(true);
			groundBottom3.SetActive(true);
						
			SkyOverlay.GetComponent<tk2dSprite>().color = WorldSkyColor3;

            SunCircle.SetActive(false);
            SunCircleRays.SetActive(false);
            MoonCircle.SetActive(false);
            SunSquare.SetActive(false);
            SunSquareRays.SetActive(false);
            MoonSquare.SetActive(false);
            SunTriangle.SetActive(true);
            SunTriangleRays.SetActive(true);
            MoonTriangle.SetActive(true);
		}
        else {
			groundTop1.SetActive(true);
			groundBottom1.SetActive(true);
            groundTop2.SetActive(false);
            groundBottom2.SetActive(false);
			groundTop3.SetActive(false);
			groundBottom3.SetActive(false);
			
			SkyOverlay.GetComponent<tk2dSprite>().color = WorldSkyColor1;

            SunCircle.SetActive(true);
            SunCircleRays.SetActive(true);
            MoonCircle.SetActive(true);
            SunSquare.SetActive(false);
            SunSquareRays.SetActive(false);
            MoonSquare.SetActive(false);
            SunTriangle.SetActive(false);
            SunTriangleRays.SetActive(false);
            MoonTriangle.SetActive(false);
        }
	}
		
	/// <summary>
	/// Reads the current world from GameModel; both flags are ignored.
	/// </summary>
	void GameLoadedHandler(bool newGame, bool newWorld) {
		ChangeToWorldVisual(Singleton<GameModel>.instance.currentWorld);
	}
	
	/// <summary>
	/// Attached in Awake so the handler is in place before any Start runs.
	/// </summary>
	void Awake() {
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
	}
    
    void OnDestroy() {
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
    }
}
