/*
 * Spins the object around its local axes every frame. It keeps its own copy of the Euler angles,
 * seeded from the transform in Start, advances that copy and writes it back.
 */
using UnityEngine;

public class AutoSpinScript : MonoBehaviour {
    /// <summary>
    /// Speed for each axis in full turns per second, because Update scales it by 360 degrees.
    /// </summary>
    public Vector3 spinSpeed = new Vector3(1, 0, 0);

    private Vector3 curRotation = new Vector3(0, 0, 0);			//current rotation status.

    void Start() {
        curRotation = transform.localEulerAngles;
    }

    void Update() {
        //update rotate angles
        curRotation.x += Time.deltaTime * spinSpeed.x * 360;
        curRotation.y += Time.deltaTime * spinSpeed.y * 360;
        curRotation.z += Time.deltaTime * spinSpeed.z * 360;

        //rotation range from 0 - 360
        if (curRotation.x > 360) {
            curRotation.x = curRotation.x - 360f;
        } else if (curRotation.x < 0) {
            curRotation.x = 360f + curRotation.x;
        }

        if (curRotation.y > 360) {
            curRotation.y = curRotation.y - 360f;
        } else if (curRotation.y < 0) {
            curRotation.y = 360f + curRotation.y;
        }

        if (curRotation.z > 360) {
            curRotation.z = curRotation.z - 360f;
        } else if (curRotation.z < 0) {
            curRotation.z = 360f + curRotation.z;
        }

        //apply rotations
        transform.localEulerAngles = curRotation;
    }
}
