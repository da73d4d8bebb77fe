/*
 * Animates a gold chunk that pops out with a random sideways push and an upward impulse. It falls
 * under extra downward pull until it first hits something, then stops and becomes collectable.
 */
using UnityEngine;

public class GoldBarScript : MonoBehaviour 
{
	private Rigidbody rigidbody;
	
	public bool canCollect;

	private void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();

		// Picks one of two sprites at random.
		GetComponent<tk2dSprite> ().SetSprite (Random.value > 0.5f ? "goldChunk1" : "goldChunk2");
	}

	private void OnEnable()
	{
		Init ();
	}
	
	/// <summary>
	/// Runs on every enable: the chunk grows from zero to full size over half a second, turns to a
	/// random angle and is launched. The launch is a sideways impulse of -2 to 2 plus an upward
	/// velocity change of 7.
	/// </summary>
	public void Init()
	{
		rigidbody.velocity = Vector3.zero;
		gameObject.transform.localScale = Vector3.zero;
		LeanTween.scale(gameObject,Vector3.one,0.5f);
		
		transform.Rotate(Vector3.forward * Random.Range(0.0f,360.0f));
		rigidbody.ResetInertiaTensor();
		
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		
		rigidbody.AddForce(Vector3.right * Random.Range(-2.0f,2.0f), ForceMode.Impulse);
		
		rigidbody.AddForce(Vector3.up * 7.0f * rigidbody.mass, ForceMode.Impulse);
		
		canCollect = false;
	}
	
	void FixedUpdate()
	{
		if (!canCollect)
		{
			// Adds 13.5 of downward acceleration each physics step until collision.
			rigidbody.AddForce(Vector3.up * -13.5f,ForceMode.Acceleration);
		}
	}
	
	/// <summary>
	/// Any collision makes the chunk collectable and stops its motion.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		canCollect = true;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		AudioController.instance.PlaySound(SoundEnum.Hit1);
	}
}
