/*
 * Plays looping white noise while open. When the big close button is used, it starts the war
 * collection with the data given to InitData, then closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateWarPanel : PanelScript {
    Dictionary<string, object> serverData;
    AudioSource noiseSource;

    public void InitData(Dictionary<string, object> serverData) {
        this.serverData = serverData;
    }

    void Start() {
        noiseSource = AudioController.instance.PlaySound(SoundEnum.whiteNoise, gameObject, 1f);
        if(noiseSource != null) {
            noiseSource.loop = true;
        }
    }

    protected override void BigCloseButtonHandler() {
        Singleton<CountryModel>.instance.StartWarCollection(serverData);
        if(noiseSource != null) {
            noiseSource.Stop();
        }
        // The base close runs only after the noise is stopped.
        base.BigCloseButtonHandler();
    }

}
