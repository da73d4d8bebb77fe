/*
 * Pooled particle effect that plays on Spawn and returns itself to the pool once the system's
 * duration has passed.
 */
using System.Collections;
using UnityEngine;

public class ParticleSystemRecyclable : Recyclable 
{
	ParticleSystem ps;

	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}

	public override void Recycle()
	{
		// Stopping by the same string name cancels a pending timer, so an early Recycle is not
		// followed by a second one.
		StopCoroutine("RecycleSoon");
		ps.Stop();
		base.Recycle();
	}

	public override void Spawn()
	{
		base.Spawn();
		ps.Play();
		StartCoroutine("RecycleSoon");
	}

	IEnumerator RecycleSoon()
	{
		yield return new WaitForSeconds(ps.duration);
		this.Recycle();
	}
}
