/*
 * Fills one fundraising row with a rank, a name and a contribution, the contribution shortened
 * through TeltaRel's formatter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanFundraisingListItem : MonoBehaviour
{
    public Text numberText;
    public Text nameText;
    public Text contributionText;

    public void InitializeListItem(int rank, string name, int contribution)
    {
        numberText.text = rank.ToString();
        nameText.text = name;
        contributionText.text = TeltaRel.ShowDoubleInShortString(contribution);
    }
}
