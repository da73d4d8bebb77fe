/*
 * Moves the miner's parent from its recorded start toward a target as progress grows, and to a
 * cheering point when finalized. Init runs lazily from whichever of Start or UpdateMinerPosition
 * comes first.
 */
using UnityEngine;

public class MinerScript : MonoBehaviour {
	
	public GameObject sparklePS;
	public GameObject goldPiece;
	public GameObject launchSpot;
	public GameObject finalPoint;
	public Vector3 originalSpot;
	public GameObject cheeringPoint;
	public GameObject minePS;

	private bool isInit = false;
	void Start(){
		if (!isInit){
			Init();
		}
	}
	public void Mine(){
		// Turning the effect off and on again restarts it even when it is already active.
		minePS.SetActive(false);
		minePS.SetActive(true);
	}

	void Init(){
		isInit = true;
		originalSpot = this.transform.parent.localPosition;
		if (finalPoint == null){
			this.gameObject.SetActive(false);
		}
	}
	
	public void UpdateMinerPosition(float progress){
		if (!isInit){
			Init();
		}
		if (finalPoint == null){
			return;
		}
		// Interpolates by progress and zeroes z; start (0,0,5), target (10,0,0) and progress 0.5
		// give (5,0,2.5), which becomes (5,0,0).
		this.transform.parent.localPosition = Vector3.Scale(new Vector3(1,1,0), originalSpot + (finalPoint.transform.localPosition - originalSpot) * progress);
	}

	public void FinalizePosition(){
		this.transform.parent.localPosition = cheeringPoint.transform.localPosition;
	}

}
