/*
 * Holds references to a counter object and its text, plus a private count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountryCounter : MonoBehaviour
{
    public GameObject counterGO;
    public Text countText;

    private int counterCount;
}
