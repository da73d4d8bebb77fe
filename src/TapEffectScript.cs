/*
 * Plays brief tap feedback: Spawn jitters the amount text by up to 0.1 units, plays the
 * crit-chance particles if either crit skill is active or the normal collect particles otherwise,
 * then recycles itself after 0.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class TapEffectScript : Recyclable {
	public tk2dTextMesh collectAmountText;
	public tk2dTextMesh collectAmountTextShadow;
	public ParticleSystem collectPS;
	public ParticleSystem stackChancePS;

	private Vector3 offset = Vector3.zero;
	void Awake() {
		offset.z = -2f;
	}

	void Start () {
		
	}

	public override void Recycle(){
		// The name-based stop matches the name-based start in Spawn, so an early recycle cancels
		// the pending timed one.
		StopCoroutine("RecycleSoon");
		base.Recycle();
	}

	public override void Spawn(){
		base.Spawn();
		stackChancePS.Stop();
		collectPS.Stop();
		offset.x = Random.Range(- 0.1f, 0.1f);
		offset.y = Random.Range(- 0.1f, 0.1f);
		collectAmountText.transform.localPosition = offset;
		if(Singleton<SkillModel>.instance.IsSkillActive(SkillID.CritChance) || Singleton<SkillModel>.instance.IsSkillActive(SkillID.CritChanceFairy)){
			stackChancePS.time = 0;
			stackChancePS.Play();
		}
		else{
			collectPS.time = 0;
			collectPS.Play();
		}
		StartCoroutine("RecycleSoon");
	}

	IEnumerator RecycleSoon(){
		yield return new WaitForSeconds(0.5f);
		this.Recycle();
	}

	public void SetCollectAmount(double _amount){
		double tempAmount = _amount;
		// Values at or above the cap are shown as the cap.
		if( tempAmount >= ServerVarsModel.maxMoney){
			tempAmount = ServerVarsModel.maxMoney;
		}
		collectAmountText.text = "$" + TeltaRel.ShowDoubleInShortString(tempAmount);

		collectAmountTextShadow.text = collectAmountText.text;
	}
}
