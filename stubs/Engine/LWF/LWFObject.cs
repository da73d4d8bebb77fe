// Stand-in for the LWF Flash-animation runtime's component: gives an object its LWF player
// (lwf.rootMovie holds the frame state); nothing is loaded or drawn.
using UnityEngine;

public class LWFObject : MonoBehaviour
{
    LWF.LWF player;

    /// <summary>
    /// This component's player, made on first use. A copy made by Instantiate gets its own player,
    /// starting from the frame state of the original's.
    /// </summary>
    public LWF.LWF lwf
    {
        get
        {
            if (player == null || !ReferenceEquals(player.owner, this))
            {
                LWF.LWF copyOf = player;
                player = new LWF.LWF(this);
                if (copyOf != null)
                    player.rootMovie.CopyFrom(copyOf.rootMovie);
            }
            return player;
        }
    }
}
