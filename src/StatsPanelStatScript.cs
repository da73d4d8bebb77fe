/*
 * Fills one stats row. SetText sets both the title and the value, and SetHeadingText sets the
 * title and empties the value, so a heading row shows only its title.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsPanelStatScript : MonoBehaviour {

    public UnityEngine.UI.Text statTitleText;
    public UnityEngine.UI.Text statText;

	public void SetText (string statTitle, string stat) 
    {
        statTitleText.text = statTitle;
        statText.text = stat;
	}

	public void SetHeadingText (string statTitle) 
	{
		statTitleText.text = statTitle;
		statText.text = string.Empty;
	}
}
