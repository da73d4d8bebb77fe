/*
 * Drops a chest to a fixed ground height while it sways, then opens it with confetti and sound,
 * activates a random fairy and destroys itself after a delay. Start hides both sprites, so nothing
 * shows until DropChest starts the sequence.
 */
using UnityEngine;
using System.Collections;

public class FairyChest : MonoBehaviour 
{
    public MeshRenderer closedSpriteRenderer;
    public MeshRenderer openedSpriteRenderer;
    public ParticleSystem confettiPS;

    private float dropTime = 1.5f;
    private float destroyTime = 2.0f;
    private float groundY = 0.26f;

    // Use this for initialization
    void Start () 
    {
        closedSpriteRenderer.enabled = false;
        openedSpriteRenderer.enabled = false;
    }

    public void DropChest(bool facingRight)
    {
        AudioController.instance.PlaySound(SoundEnum.FairyTap, this.transform.position, 0.15f);
        StartCoroutine(DropChestAnimation(facingRight));
    }

    IEnumerator DropChestAnimation(bool facingRight)
    {
        // The speed is chosen so that the fall takes dropTime seconds. For example, starting at y
        // 3.26 gives (3.26 - 0.26) / 1.5 = 2 units per second. If the chest starts at or below
        // groundY, the loop is skipped and it opens at once.
        float dropSpeed = (this.transform.position.y - groundY) / dropTime;
        // A phase of PI flips the cosine, so a right-facing chest starts tilted -30 degrees
        // instead of +30.
        float sinTimer = facingRight ? Mathf.PI : 0f;
        float sinSpeed = 4f;
        float maxAngle = 30f;
        closedSpriteRenderer.enabled = true;
        while(this.transform.position.y > groundY)
        {
            this.transform.position += Time.deltaTime * dropSpeed * Vector3.down;
            sinTimer += sinSpeed * Time.deltaTime;
            this.transform.rotation = Quaternion.Euler(Mathf.Cos(sinTimer) * maxAngle * Vector3.forward);
            yield return null;
        }        
        // The last frame can overshoot below groundY, so the height is snapped back and the tilt
        // is cleared.
        Vector3 finalPos = this.transform.position;
        finalPos.y = groundY;
        this.transform.position = finalPos;
        this.transform.rotation = Quaternion.identity;
        OpenChest();
    }

    void OpenChest()
    {
        closedSpriteRenderer.enabled = false;
        openedSpriteRenderer.enabled = true;
        confettiPS.Emit(30);
        AudioController.instance.PlaySound(SoundEnum.FairyBoxOpen, this.transform.position, 0.5f);
        Singleton<FairyController>.instance.ActivateRandomFairy();
        StartCoroutine(RemoveChestSoon());
    }

    IEnumerator RemoveChestSoon()
    {
        yield return new WaitForSeconds(destroyTime);
        GameObject.Destroy(this.gameObject);
    }
}
