// Stand-in for the 2D Toolkit text mesh component: holds its text; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = "";
}
