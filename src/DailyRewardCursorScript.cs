/*
 * Glides the object from its current position to a target over moveTime seconds each time
 * ChangePos is called.
 */
using UnityEngine;

public class DailyRewardCursorScript : MonoBehaviour
{
    private float frac;
    public float moveTime;
    public Vector3 startPos;
    public Vector3 endPos;

    public void ChangePos(Vector3 endPos)
    {
        this.startPos = base.transform.position;
        this.endPos = endPos;
        this.frac = 0f;
    }

    private void Start()
    {
        this.frac = 1f;
    }

    private void Update()
    {
        // Start sets frac to 1, so the object stays still until the first ChangePos.
        if (this.frac < 1f)
        {
            this.frac += Time.deltaTime / this.moveTime;
            base.transform.position = Vector3.Slerp(this.startPos, this.endPos, this.frac);
        }
    }
}
