using UnityEngine;

/// <summary>
/// One pooled piece of tapped money. Once placed it flutters down to the floor, where it stays until
/// the character grabs it or the bulldozer sweeps it up, and then goes back to the pool. The money
/// itself is earned when the tap happens (PlayerModel.EarnTapMoney), so collecting only clears the
/// piece.
/// </summary>
public class DroppedMoneyScript : Recyclable
{
    public enum State
    {
        Collected,
        Invalid,
        Spawned,
        SpawnedCriticalTap,
    }

    /// <summary>
    /// Falling speed grows by GRAVITY up to MAX_FALL_SPEED, the slow drift of a note in the air, so
    /// the character can still grab a note where it was when it set off for it.
    /// </summary>
    private const float GRAVITY = 9.81f;
    private const float MAX_FALL_SPEED = 0.3f;
    /// <summary>
    /// A whooshed note starts sideways at WHOOSH_SPEED and slows by WHOOSH_DRAG per second, so it
    /// slides 2.5 units in half a second.
    /// </summary>
    private const float WHOOSH_SPEED = 10.0f;
    private const float WHOOSH_DRAG = 20.0f;

    public SphereCollider sphereCollider;
    public State state = State.Invalid;
    /// <summary>
    /// Set when the piece lands and kept until it is spawned again, so the recycle handler can
    /// still count it off the floor.
    /// </summary>
    public bool hitFloor;

    private float fallSpeed;
    private float whooshSpeed;

    public override void Spawn()
    {
        base.Spawn();
        state = State.Spawned;
        hitFloor = false;
        fallSpeed = 0;
        whooshSpeed = 0;
    }

    public override void Recycle()
    {
        if (state != State.Collected)
        {
            state = State.Invalid;
        }
        base.Recycle();
    }

    /// <summary>
    /// A bag from an active skill: the character fetches it with the bundle grab. The amount was
    /// already earned when the bag was dropped.
    /// </summary>
    public void SetCritical(double amount)
    {
        state = State.Spawned;
    }

    /// <summary>
    /// A bag from a critical tap: the character fetches it with the plain grab. The amount was
    /// already earned when the bag was dropped.
    /// </summary>
    public void SetTapCritical(double amount)
    {
        state = State.SpawnedCriticalTap;
    }

    /// <summary>
    /// Sends the note sliding the way it faces: right when its x scale is flipped, left otherwise.
    /// The caller sets the scale after this call, so the side is read as it moves.
    /// </summary>
    public void Whoosh()
    {
        whooshSpeed = WHOOSH_SPEED;
    }

    /// <summary>
    /// Marks the piece collected and returns it to the pool; a piece already collected or recycled
    /// is left alone.
    /// </summary>
    public void Collect()
    {
        if (state == State.Collected || state == State.Invalid)
        {
            return;
        }

        state = State.Collected;
        Recycle();
    }

    void Update()
    {
        if (state != State.Spawned && state != State.SpawnedCriticalTap)
        {
            return;
        }

        // The spawner places the piece a frame after spawning it; until then it waits off screen.
        if (transform.position == GHConst.POS_OFF_SCREEN)
        {
            return;
        }

        Vector3 pos = transform.position;

        if (whooshSpeed > 0)
        {
            pos.x += (transform.localScale.x < 0 ? 1.0f : -1.0f) * whooshSpeed * Time.deltaTime;
            whooshSpeed = Mathf.Max(0, whooshSpeed - WHOOSH_DRAG * Time.deltaTime);
        }

        if (!hitFloor)
        {
            fallSpeed = Mathf.Min(fallSpeed + GRAVITY * Time.deltaTime, MAX_FALL_SPEED);
            pos.y -= fallSpeed * Time.deltaTime;

            float floorY = FloorY();
            if (pos.y <= floorY)
            {
                pos.y = floorY;
                hitFloor = true;
                Singleton<PlayerController>.instance.IncreaseGroundMoneyCount();
            }
        }

        transform.position = pos;

        if (TouchesBulldozer())
        {
            Collect();
        }
    }

    /// <summary>
    /// Height of the piece's centre when it rests on the floor: the top of the floor box plus the
    /// radius, as PlayerController places critical bags.
    /// </summary>
    float FloorY()
    {
        BoxCollider floor = Singleton<PlayerController>.instance.floor;
        return floor.transform.position.y + floor.bounds.size.y / 2 + sphereCollider.radius;
    }

    /// <summary>
    /// The bulldozer's collider is active only while it sweeps the stage; a piece whose sphere
    /// overlaps it is swept up.
    /// </summary>
    bool TouchesBulldozer()
    {
        GameObject bulldozer = Singleton<PlayerController>.instance.stateMachine.bulldozerCollider;
        if (bulldozer == null || !bulldozer.activeInHierarchy)
        {
            return false;
        }

        Collider bulldozerBox = bulldozer.GetComponent<Collider>();
        if (bulldozerBox == null)
        {
            return false;
        }

        Bounds a = bulldozerBox.bounds;
        Bounds b = sphereCollider.bounds;
        return Overlap(a.center.x, a.size.x, b.center.x, b.size.x)
            && Overlap(a.center.y, a.size.y, b.center.y, b.size.y)
            && Overlap(a.center.z, a.size.z, b.center.z, b.size.z);
    }

    static bool Overlap(float centerA, float sizeA, float centerB, float sizeB)
    {
        return Mathf.Abs(centerA - centerB) <= (sizeA + sizeB) / 2;
    }
}
