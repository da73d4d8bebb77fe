/*
 * Makes a UI Text cycle through rainbow colours by wrapping each character in a rich-text colour
 * tag. The tags are rebuilt every 0.15 seconds, and the phase advances by phaseStep each time. The
 * source string is captured once in Start, so later writes to the Text are overwritten on the next
 * tick.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class RainbowText : MonoBehaviour
{
    public float center = 150f;
    public float magnitude = 100f;
    public float steps = 5f;
    public float frequency = 100f;
    private Text textToChange;
    private string text;
    private float phase;
    public float phaseStep = 0.1f;

    void Start()
    {
        phase = Random.Range(0, 360);
        textToChange = GetComponent<Text>();
        if (textToChange != null)
        {
            text = textToChange.text;
            InvokeRepeating("ColorChange", 0.0f, 0.15f);
        }
        else
        {
            // Without a Text component there is nothing to colour, so the script turns itself off
            // and never schedules ColorChange.
            this.enabled = false;
        }
    }

    void ColorChange()
    {
        textToChange.text = string.Empty;
        phase += phaseStep; 
        StringBuilder newText = new StringBuilder();

        for (var i = 0; i < text.Length; i++)
        {
             // Each channel is sin(frequency*i + offset + phase) * magnitude + center, and the
             // offsets 0, 2 and 4 shift the three waves apart. With the defaults, every value
             // falls between 50 and 250, so each one formats as exactly two hex digits.
             string green = ((int)((Mathf.Sin(frequency * i + 2 + phase) * magnitude + center))).ToString("X");
             string red = ((int)((Mathf.Sin(frequency * i + 0 + phase) * magnitude + center))).ToString("X");
             string blue = ((int)((Mathf.Sin(frequency * i + 4 + phase) * magnitude + center))).ToString("X");
            newText.Append("<color='#" + green + red + blue + "'>" + text[i] + "</color>");

        }
        textToChange.text = newText.ToString();
    }
}
