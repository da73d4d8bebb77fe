using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.UI;

////////////////////////////
/// Audio Controller
/// Handles sounds and music
////////////////////////////
public class AudioController : MonoBehaviour
{
    private Dictionary<SoundEnum, AudioClip> preloadedSound;                // Dictionary that contains preloaded SFX
    private Dictionary<AmbientEnum, AudioClip> preloadedAmbientSound;       // Dictionary that contains preloaded Ambient Audio

    private List<AudioSource> currentAmbientSounds;                         // A list of all current ambient sounds

    public delegate void EndOfSoundClipDelegate(string iClipName, int iIntanceID);
    public static EndOfSoundClipDelegate endOfSoundClipDelegate;            // Lets other scripts know when a clip is finished playing

    public delegate void EndOfAmbientClipDelegate(string iClipName, int iIntanceID);
    public static EndOfAmbientClipDelegate endOfAmbientClipDelegate;        // Lets other scripts know when an ambient clip is cleaned up

    public static AudioController instance { get; private set; }            // Static instance of the AudioController

    public AudioListener audioListener;                                     // Reference to the game's audio listener

    public AudioMixer masterMixer;
    public AudioMixer ambientMixer;
    public AudioMixer soundMixer;                                           
    public AudioMixer playerMixer;
    public AudioMixer weaponMixer;
    public AudioMixer uiMixer;

    public AudioMixerGroup masterGroup;                                     // Reference of master mixer group
    public AudioMixerGroup ambientGroup;                                    // Reference of ambient mixer group
    public AudioMixerGroup soundGroup;                                      // Reference of sound mixer group
    public AudioMixerGroup playersGroup;                                    // Reference of players mixer group
    public AudioMixerGroup weaponsGroup;                                    // Reference of weapon mixer group

    public AudioMixerGroup uiGroup;                                         // Seperate UI group so UI sound keeps playing during pause

    /// <summary>
    /// Returned instead of null whenever nothing is played, so callers can always touch the result
    /// without a null check. It is added in Awake and never destroyed, so it must not be stopped or
    /// removed by callers.
    /// </summary>
    private AudioSource emptyAS;                                            // Empty audio source in case it needs to play a sound, but something wont let it

    public SoundLevel currentSoundLevel;                                    // Current sound level enum

    public bool muteSounds
    {
        get;
        private set;
    }                                           // Are we going to mute sounds?

    public bool muteAmbientSounds
    {
        get;
        private set;
    }                                    // Are we going to mute ambient sounds?

    // Use this for initialization
    void Awake()
    {
        // The last AudioController to run Awake wins; a second one in a scene silently replaces
        // the first as the static instance.
        instance = this;

        emptyAS = gameObject.AddComponent<AudioSource>();

        preloadedSound = new Dictionary<SoundEnum, AudioClip>();
        preloadedAmbientSound = new Dictionary<AmbientEnum, AudioClip>();

        currentAmbientSounds = new List<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Destroy()
    {
    }

    /// <summary>
    /// SoundEnum overloads resolve the clip through the resource cache, then route to the
    /// soundGroup mixer group.
    /// </summary>
    public AudioSource PlaySound(SoundEnum iAudioEnum, float iVolume)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, null, iVolume, soundGroup);
    }

    public AudioSource PlaySound(SoundEnum iAudioEnum, GameObject iParent = null, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iParent, iVolume, soundGroup);
    }

    public AudioSource PlaySound(SoundEnum iAudioEnum, Vector3 iPosition, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iPosition, iVolume, soundGroup);
    }

    /// <summary>
    /// Array overloads pick one entry uniformly; Random.Range with ints excludes the upper bound,
    /// so a length of 3 yields 0, 1 or 2.
    /// </summary>
    public AudioSource PlaySound(SoundEnum[] iAudioEnum, float iVolume)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, null, iVolume, soundGroup);
    }

    public AudioSource PlaySound(SoundEnum[] iAudioEnum, GameObject iParent = null, float iVolume = 1.0f)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, iParent, iVolume, soundGroup);
    }

    public AudioSource PlaySound(SoundEnum[] iAudioEnum, Vector3 iPosition, float iVolume = 1.0f)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, iPosition, iVolume, soundGroup);
    }

    /// <summary>
    /// Boss sounds go through playersGroup, so they follow the player level set by
    /// SetPlayerSoundLevel, not the general sound level.
    /// </summary>
    public AudioSource PlayBossSound(SoundEnum iAudioEnum, Vector3 iPosition)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iPosition, 1.0f, playersGroup);
    }

    public AudioSource PlayBossSound(SoundEnum iAudioEnum, float iVolume)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, null, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(SoundEnum iAudioEnum, GameObject iParent = null, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iParent, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(SoundEnum iAudioEnum, Vector3 iPosition, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iPosition, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(SoundEnum[] iAudioEnum, float iVolume)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, null, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(SoundEnum[] iAudioEnum, GameObject iParent = null, float iVolume = 1.0f)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, iParent, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(SoundEnum[] iAudioEnum, Vector3 iPosition, float iVolume = 1.0f)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, iPosition, iVolume, playersGroup);
    }

    /// <summary>
    /// Weapon sounds use weaponsGroup, which SetSoundsLevel and SetOnlyUISoundOn drive together
    /// with the general sound mixer.
    /// </summary>
    public AudioSource PlayWeaponSound(SoundEnum iAudioEnum, float iVolume)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, null, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(SoundEnum iAudioEnum, GameObject iParent = null, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iParent, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(SoundEnum iAudioEnum, Vector3 iPosition, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, iPosition, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(SoundEnum[] iAudioEnum, float iVolume)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, null, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(SoundEnum[] iAudioEnum, GameObject iParent = null, float iVolume = 1.0f)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, iParent, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(SoundEnum[] iAudioEnum, Vector3 iPosition, float iVolume = 1.0f)
    {
        if (iAudioEnum.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudioEnum.Length);
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum[r]);
        return PlaySound(toPlay, iPosition, iVolume, weaponsGroup);
    }

    /// <summary>
    /// UI sounds use uiGroup, the one group SetOnlyUISoundOn leaves at the global level, so they
    /// stay audible while other groups are muted.
    /// </summary>
    public AudioSource PlayUISound(SoundEnum iAudioEnum, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, null, iVolume, uiGroup, true);
    }

    public AudioSource PlayUISound(AudioClip iAudioClip, float iVolume = 1.0f)
    {
        return PlaySound(iAudioClip, null, iVolume, uiGroup, true);
    }

    public AudioSource PlaySound(AudioClip iAudio, Vector3 iPosition, float volume = 1.0f)
    {
        return PlaySound(iAudio, iPosition, volume, soundGroup);
    }

    public AudioSource PlaySound(AudioClip iAudio, float iVolume)
    {
        return PlaySound(iAudio, null, iVolume, soundGroup);
    }

    public AudioSource PlaySound(AudioClip iAudio, GameObject iParent = null, float iVolume = 1.0f)
    {
        return PlaySound(iAudio, iParent, iVolume, soundGroup);
    }

    public AudioSource PlaySound(AudioClip[] iAudio, Vector3 iPosition)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], iPosition, 1.0f, soundGroup);
    }

    public AudioSource PlaySound(AudioClip[] iAudio, float iVolume)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], null, iVolume, soundGroup);
    }

    public AudioSource PlaySound(AudioClip[] iAudio, GameObject iParent = null, float iVolume = 1.0f)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], iParent, iVolume, soundGroup);
    }

    public AudioSource PlayBossSound(AudioClip iAudio, float iVolume)
    {
        return PlaySound(iAudio, null, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(AudioClip iAudio, GameObject iParent = null, float iVolume = 1.0f)
    {
        return PlaySound(iAudio, iParent, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(AudioClip iAudio, Vector3 iPosition, float iVolume = 1.0f)
    {
        return PlaySound(iAudio, iPosition, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(AudioClip[] iAudio, float iVolume)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], null, iVolume, playersGroup);
    }

    public AudioSource PlayBossSound(AudioClip[] iAudio, GameObject iParent = null, float iVolume = 1.0f)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], iParent, iVolume, playersGroup);
    }

    public AudioSource PlayWeaponSound(AudioClip iAudio, GameObject iParent = null, float iVolume = 1.0f)
    {
        return PlaySound(iAudio, iParent, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(AudioClip iAudio, Vector3 iPosition, float iVolume = 1.0f)
    {
        return PlaySound(iAudio, iPosition, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(AudioClip[] iAudio, float iVolume)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], null, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(AudioClip[] iAudio, GameObject iParent = null, float iVolume = 1.0f)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], iParent, iVolume, weaponsGroup);
    }

    public AudioSource PlayWeaponSound(AudioClip[] iAudio, Vector3 iPosition, float iVolume = 1.0f)
    {
        if (iAudio.Length < 1)                              // Trying to play a clip from a list, but the list is empty
            return emptyAS;
        int r = UnityEngine.Random.Range(0, iAudio.Length);
        return PlaySound(iAudio[r], iPosition, iVolume, weaponsGroup);
    }

    /// <summary>
    /// 2D sounds keep the default spatialBlend, so position and distance do not affect them.
    /// </summary>
    public AudioSource Play2DSound(SoundEnum iAudioEnum, float iVolume = 1.0f)
    {
        AudioClip toPlay = LoadSoundFromEnum(iAudioEnum);
        return PlaySound(toPlay, null, iVolume, soundGroup, true);
    }

    public AudioSource Play2DSound(AudioClip iAudio, float iVolume = 1.0f)
    {
        return PlaySound(iAudio, null, iVolume, soundGroup, true);
    }

    /// <summary>
    /// Core one-shot path. A null clip, a zero volume or a Mute level returns emptyAS without
    /// creating a source, so such calls cost nothing.
    /// </summary>
    AudioSource PlaySound(AudioClip iAudioClip, GameObject iParent, float iVolume, AudioMixerGroup iGroup, bool is2DSound = false)
    {
        if (iAudioClip == null || iVolume == 0f || currentSoundLevel == SoundLevel.Mute)                        // Nothing to play or sound is muted
            return emptyAS;

        AudioSource newAS;
        // Without a parent the source is added to this controller's own object, and several may
        // stack there at once.
        if (iParent == null)                            //If we didn't receive a gameobject, we need to create one.
        {
            newAS = gameObject.AddComponent<AudioSource>();
        }
        else
        {
            newAS = iParent.AddComponent<AudioSource>();   //Add a new UnityEngine.AudioSource component and set the parameters.
        }

        newAS.clip = iAudioClip;
        newAS.volume = iVolume;
        newAS.loop = false;
        newAS.outputAudioMixerGroup = iGroup;
        // Linear rolloff makes 3D sounds fall to silence at the source's max distance instead of
        // tailing off logarithmically.
        newAS.rolloffMode = AudioRolloffMode.Linear;
        if (!is2DSound)
        {
            // Fully 3D, so the sound is heard relative to the listener's position.
            newAS.spatialBlend = 1.0f;
        }
        newAS.Play();

        // Every played source is handed to the cleanup coroutine; skipping this leaves a component
        // behind on every call.
        StartCoroutine(CleanUpSoundEnum(newAS));
        return newAS;
    }

    /// <summary>
    /// Positional one-shots get their own object named "TempGO"; the cleanup coroutine deletes
    /// objects by that exact name, so renaming it here leaks an object per sound.
    /// </summary>
    AudioSource PlaySound(AudioClip iAudioClip, Vector3 iPosition, float iVolume, AudioMixerGroup iGroup, bool is2DSound = false)
    {
        // Checked again before the temporary object is made, so muted or empty calls never leave a
        // stray "TempGO" behind.
        if (iAudioClip == null || iVolume == 0f || currentSoundLevel == SoundLevel.Mute)                        // Nothing to play or sound is muted
            return emptyAS;

        var currentSound = new GameObject("TempGO");            // Create the temp game object.
        currentSound.transform.position = iPosition;              // Set its position.

        return PlaySound(iAudioClip, currentSound, iVolume, iGroup, is2DSound);
    }

    /// <summary>
    /// Polls a one-shot source until it ends or is destroyed, then removes it and reports the clip
    /// name and owner instance ID.
    /// </summary>
    IEnumerator CleanUpSoundEnum(AudioSource iAudioSource)
    {
        // A freshly started source may not report isPlaying yet, so checking in the same frame
        // could remove it before it is heard.
        yield return null;           //wait for a frame to let audio source process the clip

        if (iAudioSource == null)
            yield break;

        GameObject go = iAudioSource.gameObject;

        bool needToDestroyNow = false;
        while (!needToDestroyNow)
        {
            if (iAudioSource == null)
                needToDestroyNow = true;
            else if (iAudioSource.isPlaying == false && iAudioSource.time <= 0f)
                needToDestroyNow = true;

            if (!needToDestroyNow)
                yield return new WaitForSeconds(0.2f);
        }

        // If the source was destroyed elsewhere, no end notification is raised.
        if (iAudioSource == null)
            yield break;


        int intanceID = 0;
        string clipName = string.Empty;
        if (iAudioSource != null)
        {
            if (iAudioSource.clip != null)
            {
                clipName = iAudioSource.clip.name;
            }
            if (iAudioSource.gameObject != null)
            {
                intanceID = iAudioSource.gameObject.GetInstanceID();
            }
        }


        if (iAudioSource != null)
        {
            Destroy(iAudioSource);
        }


        // Only the object created for positional playback is destroyed; a caller's parent object
        // keeps living and loses just the component.
        if (go != null && go.name == "TempGO")
            Destroy(go);

        // Listeners get an empty name if the clip was cleared, and the ID of the object that
        // carried the source.
        if (endOfSoundClipDelegate != null)
        {
            endOfSoundClipDelegate(clipName, intanceID);
        }
    }

    /// <summary>
    /// Loads on first request and caches the result. A failed load caches null too, so later calls
    /// return null without retrying, and those plays go silent.
    /// </summary>
    AudioClip LoadSoundFromEnum(SoundEnum iAudioEnum)
    {
        AudioClip clip = null;
        if (preloadedSound.ContainsKey(iAudioEnum))
        {
            clip = preloadedSound[iAudioEnum];
        }
        else
        {
            clip = Resources.Load("Audio/Sounds/" + iAudioEnum.ToString()) as AudioClip;
            preloadedSound.Add(iAudioEnum, clip);
        }
        return clip;
    }

    /// <summary>
    /// Ambient sources loop, go through ambientGroup and are not tracked for cleanup here; the
    /// caller owns the returned source and must stop or destroy it.
    /// </summary>
    public AudioSource PlayAmbientSound(AmbientEnum iAudioEnum)         // Ambient sounds can be useful for background, music, etc..
    {
        AudioClip toPlay = LoadAmbientSoundFromEnum(iAudioEnum);
        return PlayAmbientSound(toPlay);
    }

    public AudioSource PlayAmbientSound(AmbientEnum iAudioEnum, float iVolume)         // Ambient sounds can be useful for background, music, etc..
    {
        AudioClip toPlay = LoadAmbientSoundFromEnum(iAudioEnum);
        return PlayAmbientSound(toPlay, iVolume);
    }

    public AudioSource PlayAmbientSound(AudioClip iAudioClip, float iVolume = 1.0f)     // Ambient sounds can be useful for background, music, etc..
    {
        // Unlike one-shots, ambient playback ignores currentSoundLevel and only checks
        // muteAmbientSounds.
        if (muteAmbientSounds || iAudioClip == null)
            return emptyAS;

        AudioSource newAS = gameObject.AddComponent<AudioSource>();

        newAS.clip = iAudioClip;
        newAS.volume = iVolume;
        newAS.loop = true;
        newAS.outputAudioMixerGroup = ambientGroup;
        newAS.Play();

        return newAS;
    }

    /// <summary>
    /// Destroys each tracked ambient source, raising the end notification per source. Null entries
    /// are skipped, and the list itself is not cleared.
    /// </summary>
    void CleanUpCurrentAmbientSounds()
    {
        for (int i = 0; i < currentAmbientSounds.Count; ++i)
        {
            AudioSource currentAudioSoruce = currentAmbientSounds[i];

            if (currentAudioSoruce == null)
                continue;

            int intanceID = 0;
            string clipName = string.Empty;
            if (currentAudioSoruce.clip != null)
                clipName = currentAudioSoruce.clip.name;
            if (currentAudioSoruce.gameObject != null)
                intanceID = currentAudioSoruce.gameObject.GetInstanceID();


            if (currentAudioSoruce != null)
                Destroy(currentAudioSoruce);


            if (endOfAmbientClipDelegate != null)
                endOfAmbientClipDelegate(clipName, intanceID);
        }
    }

    /// <summary>
    /// Same caching rule as for one-shots, including caching a null result, but reads from the
    /// AmbientSounds folder.
    /// </summary>
    AudioClip LoadAmbientSoundFromEnum(AmbientEnum iAudioEnum)
    {
        AudioClip clip = null;
        if (preloadedAmbientSound.ContainsKey(iAudioEnum))
        {
            clip = preloadedAmbientSound[iAudioEnum];
        }
        else
        {
            clip = Resources.Load("Audio/AmbientSounds/" + iAudioEnum.ToString()) as AudioClip;
            preloadedAmbientSound.Add(iAudioEnum, clip);
        }
        return clip;
    }

    /// <summary>
    /// Snapshot names must match the SoundLevel names exactly; if FindSnapshot returns null, the
    /// TransitionTo call throws. The stored level also gates one-shot playback, and Mute blocks it.
    /// </summary>
    public void SetSoundsLevel(SoundLevel iLevel)
    {
        currentSoundLevel = iLevel;

        soundMixer.FindSnapshot(iLevel.ToString()).TransitionTo(1.0f);
        weaponMixer.FindSnapshot(iLevel.ToString()).TransitionTo(1.0f);
        uiMixer.FindSnapshot(iLevel.ToString()).TransitionTo(1.0f);
    }

    public void SetAmbientSoundLevel(SoundLevel iLevel)
    {
        ambientMixer.FindSnapshot(iLevel.ToString()).TransitionTo(1.0f);
    }

    public void SetPlayerSoundLevel(SoundLevel iLevel)
    {
        playerMixer.FindSnapshot(iLevel.ToString()).TransitionTo(1.0f);
    }

    /// <summary>
    /// Mutes sound, weapon and player mixers and leaves only UI at the global level, each over one
    /// second. Ambient is left unchanged.
    /// </summary>
    public void SetOnlyUISoundOn(SoundLevel globalSoundLevel)
    {

        SoundLevel tempOffLevel = SoundLevel.Mute;

        soundMixer.FindSnapshot(tempOffLevel.ToString()).TransitionTo(1.0f);
        weaponMixer.FindSnapshot(tempOffLevel.ToString()).TransitionTo(1.0f);
        playerMixer.FindSnapshot(tempOffLevel.ToString()).TransitionTo(1.0f);
        uiMixer.FindSnapshot(globalSoundLevel.ToString()).TransitionTo(1.0f);

    }

    /// <summary>
    /// Reverses SetOnlyUISoundOn. The player mixer takes its own level because it is set separately
    /// from the general sound level.
    /// </summary>
    public void ResetUISound(SoundLevel globalSoundLevel, SoundLevel globalPlayerSoundLevel)
    {
        soundMixer.FindSnapshot(globalSoundLevel.ToString()).TransitionTo(1.0f);
        weaponMixer.FindSnapshot(globalSoundLevel.ToString()).TransitionTo(1.0f);
        playerMixer.FindSnapshot(globalPlayerSoundLevel.ToString()).TransitionTo(1.0f);
        uiMixer.FindSnapshot(globalSoundLevel.ToString()).TransitionTo(1.0f);
    }

    /// <summary>
    /// Maps a 0 to 3 setting to a level; any other value, such as -1 or 7, falls back to Low.
    /// </summary>
    public static SoundLevel GetSoundLevel(int volume)
    {
        SoundLevel returnLevel = SoundLevel.Low;
        
        if (volume == 0)
        {
            returnLevel = SoundLevel.Mute;
        }
        else if (volume == 1)
        {
            returnLevel = SoundLevel.Low;
        }
        else if (volume == 2)
        {
            returnLevel = SoundLevel.Medium;
        }
        else if (volume == 3)
        {
            returnLevel = SoundLevel.High;
        }

        return returnLevel;
    }

    // Example implementatation:
    // AudioController.instance.FadeOutSound(audioSource, 2f, 3f);
    public void FadeOutSound(AudioSource source, float time, float startTime)
    {
        StartCoroutine(FadeOut(source, time, startTime));
    }

    /// <summary>
    /// Waits startTime seconds, then lowers volume linearly to zero over time seconds and stops the
    /// source. For example, volume 0.8 over 2 s drops by 0.4 per second.
    /// </summary>
    IEnumerator FadeOut(AudioSource source, float time, float startTime)
    {
        yield return new WaitForSeconds(startTime);
        if (source != null)
        {
            float vol = source.volume;
            // A time of zero makes this step infinite, and the first frame drives the volume
            // negative, ending the loop at once.
            float divisions = vol / time;
            while (vol > 0f)
            {
                if (source == null)
                    break;
                vol -= divisions * Time.deltaTime;
                source.volume = vol;
                yield return null;
            }
            if (source != null)
            {
                source.Stop();
            }
        }
        
        yield return null;
    }

    // Example implementatation:
    // AudioController.instance.FadeInSound(audioSource, 2f, 5f);
    public void FadeInSound(AudioSource source, float endVolume, float time)
    {
        StartCoroutine(FadeIn(source, endVolume, time));
    }

    /// <summary>
    /// Starts near zero and rises linearly to endVolume over time seconds. For example, 1.0 over 5
    /// s rises by 0.2 per second. The last step can overshoot endVolume. AudioSource clamps volume
    /// to 1, so an endVolume above 1 ends the fade at 1.
    /// </summary>
    IEnumerator FadeIn(AudioSource source, float endVolume, float time)
    {
        // A small non-zero start volume is used instead of zero.
        source.volume = 0.0005f;
        float divisions = endVolume / time;
        
        while (source.volume < Mathf.Min(endVolume, 1f))
        {
            source.volume += divisions * Time.deltaTime;
            yield return null;
        }

        yield return null;
    }

}
