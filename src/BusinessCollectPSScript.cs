/*
 * A pooled effect that plays a particle burst with a dollar-amount label. Spawn restarts the
 * particles from time 0, resets the label position and recycles the effect one second later.
 */
using System.Collections;
using UnityEngine;

public class BusinessCollectPSScript : Recyclable
{
	public ParticleSystem collectPS;
	public TextMesh collectAmountText;
	public TextMesh collectAmountTextShadow;

	private Vector3 originalPos;

	void Awake() 
	{
		originalPos = Vector3.zero;
		// The label goes back to the parent origin, offset 0.2 toward negative z.
		originalPos.z = - 0.2f;
	}
	public override void Recycle()
	{
		collectPS.Stop();
		base.Recycle();
	}

	public override void Spawn()
	{
		base.Spawn();
		collectPS.time = 0;
		collectPS.Play();
		collectAmountText.transform.localPosition = originalPos;
		StartCoroutine("RecycleSoon");
	}

	public void SetAmountText(double amount)
	{
		collectAmountText.text = "$" + TeltaRel.ShowDoubleInShortString(amount);
		// The shadow copies the main text so both labels match.
		collectAmountTextShadow.text = collectAmountText.text;
	}

	IEnumerator RecycleSoon()
	{
		yield return new WaitForSeconds(1);
		Recycle();
	}
}
