/*
 * A tappable prize chest. A caller sets its prize with SetChestPrize, may shake it until opened,
 * and can tween it to a target point. Tapping reveals the prize sprite, fades a sparkle, stops the
 * shake, blocks further taps and grants the prize by type. The members are virtual, so subclasses
 * can change how a prize is set, shown or granted.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InvestmentGameChest : MonoBehaviour {

    public Button prizeButton;

    public Image prizeIcon;

    public Image sparkleImage;

    public Text text;

    protected Sprite prizeImage;
    protected PrizeType prizeType;
    protected int amount;
    public bool isOpened;


    protected virtual void Start()
    {
        prizeButton.onClick.AddListener(OpenChest);
        sparkleImage.gameObject.SetActive(false);
        text.text = string.Empty;

    }

    public virtual void SetChestPrize(PrizeType prizeType, Sprite sprite, int amount){

        this.prizeType = prizeType;
        prizeImage = sprite;
        this.amount = amount;

    }

	public virtual void ChestRewardAnimation(Vector2 targetLocation){
		
        // The move takes 0.4 to 0.45 s while the scale takes 0.5 s, so the chest reaches its
        // target just before its scale tween ends.
        LeanTween.move(this.GetComponent<RectTransform>(), targetLocation, 0.5f - Random.Range(0.05f, 0.1f) );
        LeanTween.scale(this.GetComponent<RectTransform>(), Vector3.one, 0.5f);
	
	}

    public virtual void OpenChest(){
        prizeIcon.sprite = prizeImage;
		sparkleImage.gameObject.SetActive(true);
        LeanTween.alpha(sparkleImage.rectTransform, 0f, 0.5f);
        isOpened = true;
		StopShakingChest();

        // Disabling the button and the image's raycast target together keeps a second tap from
        // granting the prize again.
        prizeButton.enabled = false;
        prizeButton.image.raycastTarget = false;

        AddPrize();
    }

    protected virtual void AddPrize(){
        
        switch (prizeType)
        {
            case PrizeType.DIAMOND:

                Singleton<IAPModel>.instance.AddDiamondsWithAnimation(amount, DiamondTransactionType.Server);
                text.text = amount.ToString();
                prizeButton.interactable = false;
                break;

            case PrizeType.NORMAL_CARD:


                prizeButton.interactable = false;
                break;
            case PrizeType.GOLD_CARD:
                prizeButton.interactable = false;
                break;

            case PrizeType.MONEY:


                // Here amount counts hours. It is converted to seconds for the make-it-rain total,
                // which is then paid out in 20 equal parts. For example, an amount of 2 passes
                // 7200 seconds.
                int splits = 20;
                var rainAmount = Singleton<SkillModel>.instance.GetMakeItRainAmount(false, this.amount * (60 * 60));
                Singleton<PlayerController>.instance.DoMakeItRain(rainAmount / splits, splits);
                text.text = "$" + TeltaRel.ShowDoubleInShortString(rainAmount);
				prizeButton.interactable = false;

                break;

            case PrizeType.DOUBLE_PROFIT:

				// Here amount is also in hours, so 2 gives 7200 seconds of double profit. The
				// label reads "2 hours", or "1 hour" when amount is 1.
				Singleton<SkillModel>.instance.ActivateDoubleProfitManually(amount * 3600f);
				Singleton<FatCatController>.instance.FatCatBonusInEffectDelegate(true);
				prizeButton.interactable = false;
				text.text = amount +" hour"+((amount > 1)?"s":"");

				text.rectTransform.transform.localPosition = Vector2.up * -170f;

				Singleton<SaveModel>.instance.Save(true);

                break;

        }

    }

    public void ShakeChest(){

        if (!isOpened){
            // Started by name so that StopShakingChest can stop it by the same name. An opened
            // chest never starts shaking.
            StartCoroutine("ShakeAnimation");
            
        }
    }

    protected virtual IEnumerator ShakeAnimation(){
    
        while (true)
        {

            
            // Rocks the icon between 10 and -10 degrees every 0.05 s until it is stopped.
            LeanTween.rotateZ(prizeIcon.gameObject, 10, 0.05f);
            yield return new WaitForSeconds(0.05f);
            LeanTween.rotateZ(prizeIcon.gameObject, -10, 0.05f);
            yield return new WaitForSeconds(0.05f);

        }               

    }

    public void StopShakingChest(){

        StopCoroutine("ShakeAnimation");

        // The rotation is reset directly, then also tweened to 0, so the icon ends upright even if
        // a shake tween was still running.
        prizeIcon.GetComponent<RectTransform>().rotation = Quaternion.identity;

        LeanTween.rotateZ(prizeIcon.gameObject, 0, 0.05f);

    }
}
