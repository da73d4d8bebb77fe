using UnityEngine;

/// <summary>
/// The country flag a war soldier carries. When its soldier falls the flag flies off over the
/// battlefield and goes back to the war manager's pool for the next soldier.
/// </summary>
public class WarFlagScript : MonoBehaviour
{
	public SpriteRenderer flagRenderer;

	public float flyTime = 1.0f;
	/// <summary>
	/// How far the flag flies, in the battlefield's space.
	/// </summary>
	public Vector3 flyDistance = new Vector3(3f, 4f, 0f);
	/// <summary>
	/// The turn in degrees over the flight.
	/// </summary>
	public float flySpin = 180f;

	private WarResultsManager warManager;

	/// <summary>
	/// Shows the country's flag; a code with no flag sprite leaves the flag blank.
	/// </summary>
	public void SetUpFlag(string countryCode, WarResultsManager manager)
	{
		warManager = manager;
		flagRenderer.sprite = Singleton<CountryModel>.instance.GetCountrySprite(countryCode);
	}

	public void FlyAway()
	{
		// Off the soldier first (its world position stays), so the soldier can go back to its
		// pool while the flag is still flying.
		if (warManager != null)
		{
			transform.parent = warManager.soldierPosition;
		}
		LeanTween.rotateZ(gameObject, flySpin, flyTime);
		LeanTween.moveLocal(gameObject, transform.localPosition + flyDistance, flyTime).setOnComplete(FlightEnded);
	}

	private void FlightEnded()
	{
		if (warManager != null)
		{
			warManager.RemoveWarFlag(this);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
