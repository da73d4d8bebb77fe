using UnityEngine;

/// <summary>
/// The war screen's soldiers: the player's, which stands at soldierPosition facing right, and a
/// rival for each country it runs into, facing left. Fallen rivals are deactivated and pooled for
/// the next ones.
/// </summary>
public partial class WarResultsManager
{
	const string SOLDIER_PREFAB_PATH = "Prefabs/WarSoldierPrefab";

	/// <summary>
	/// A soldier under soldierPosition at its origin, carrying its country's flag: the player's
	/// country for the player's soldier, for a rival the country at currentCountry, the one it
	/// meets on arrival. The caller places a rival. Null if the prefab cannot be loaded.
	/// </summary>
	WarSoldierLWFSprite GetSoldierLWF(bool isSelf)
	{
		WarSoldierLWFSprite soldier = null;

		// Scans from the end and skips soldiers destroyed since they were pooled.
		for (int i = recycledSoldierPrefabs.Count - 1; i >= 0 && soldier == null; i--)
		{
			WarSoldierLWFSprite pooled = recycledSoldierPrefabs[i];
			recycledSoldierPrefabs.RemoveAt(i);
			if (pooled != null)
			{
				soldier = pooled;
				soldier.gameObject.SetActive(true);
			}
		}

		if (soldier == null)
		{
			// Loaded once and kept; a failed load is tried again on the next call.
			if (soldierPrefab == null)
			{
				soldierPrefab = Resources.Load(SOLDIER_PREFAB_PATH) as GameObject;
			}
			if (soldierPrefab == null)
			{
				Debug.LogError("Can't load the war soldier prefab: " + SOLDIER_PREFAB_PATH);
				return null;
			}
			GameObject soldierObject = Instantiate(soldierPrefab) as GameObject;
			soldier = soldierObject.GetComponent<WarSoldierLWFSprite>();
		}

		soldier.transform.SetParent(soldierPosition, false);
		soldier.transform.localPosition = Vector3.zero;
		soldier.transform.localRotation = Quaternion.identity;
		// A rival is mirrored to face the player; its flag turns itself back (WarSoldierLWFSprite).
		soldier.transform.localScale = isSelf ? Vector3.one : new Vector3(-1f, 1f, 1f);

		// Only the player's soldier reports its clips here: the end of its Run_Init starts the
		// charge.
		soldier.animationCompleteDelegate -= SoldierAnimationCompleteHandler;
		string countryCode;
		if (isSelf)
		{
			soldier.animationCompleteDelegate += SoldierAnimationCompleteHandler;
			countryCode = Singleton<AccountModel>.instance.countryCode;
		}
		else if (countryOrder != null && currentCountry >= 0 && currentCountry < countryOrder.Count)
		{
			countryCode = countryOrder[currentCountry];
		}
		else
		{
			countryCode = string.Empty;
		}
		soldier.SetUpWarManager(this, countryCode);
		return soldier;
	}

	/// <summary>
	/// Called by a rival when its Death clip ends.
	/// </summary>
	public void RemoveSoldierLWF(WarSoldierLWFSprite soldier)
	{
		if (soldier != null)
		{
			soldier.gameObject.SetActive(false);
			recycledSoldierPrefabs.Add(soldier);
		}
	}
}
