using UnityEngine;

/// <summary>
/// Moves the object by moveDirection units per second in world space.
/// </summary>
public class AutoMoveScript : MonoBehaviour
{
    public Vector3 moveDirection;
    
    
    // Update is called once per frame
    void Update()
    {
        transform.position = transform.position + moveDirection * Time.deltaTime;
    }
}
