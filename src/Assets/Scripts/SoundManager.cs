/*
 * Plays the game's music and sound effects through one scene-wide instance reached by the static
 * field. Effects go through playClip, which takes a pooled AudioSource that is not playing, or
 * adds a new one, and sets its pitch and volume for the clip. The character and UI methods only
 * choose the clip, often at random among variants. Music uses two dedicated sources whose volume
 * is ramped by the doFade coroutine. Awake sets both to 0 so the first fade-in starts from
 * silence, and Start begins preloading the gameplay clips' audio data in small batches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject, so
    /// callers elsewhere reach the first one.
    /// </summary>
    public static SoundManager i;

    public enum CharacterSound {
        JUMP, DOUBLE_JUMP, SLIDE, FALL, HIT_ENEMY, ATTACK, TAKE_DAMAGE, COIN,
        POWER_UP, POWER_UP_OFF, DEFEAT, WALL_HIT
    }

    public enum UiSound { 
        SCORE_HIT_123, SCORE_HIT_4, SCORE_COUNT, SCORE_STAMP, UPGRADE
    }

    /// <summary>
    /// Pool for effects and the result jingle. The result jingle plays on index 0, and the
    /// free-source search starts at index 5, so it never hands out entries 0 to 4.
    /// </summary>
    public List<AudioSource> audioSources;

    public AudioSource menuMusicSource;
    public AudioSource gameMusicSource;
    
    [Space]
    [Header("Main Sounds")]
    public AudioClip menuMusic;
    public AudioClip gameMusic;
    public AudioClip resultJingle;

    [Space]
    [Header("In Game Sounds")]
    public AudioClip coinSound0;
    public AudioClip coinSound1;
    public AudioClip coinSound2;
    public AudioClip coinSound3;
    public AudioClip powerUpSound;
    public AudioClip powerUpOffSound;

    [Space]
    [Header("Character Sounds")]
    public AudioClip attackSound0;
    public AudioClip attackSound1;
    public AudioClip attackSound2;
    public AudioClip attackSound3;

    public AudioClip jumpSound0;
    public AudioClip jumpSound1;
    public AudioClip jumpSound2;
    public AudioClip jumpSound3;
    public AudioClip jumpSound4;
    public AudioClip slideSound0;
    public AudioClip slideSound1;
    public AudioClip slideSound2;
    public AudioClip fallSound0;
    public AudioClip fallSound1;

    public AudioClip enemyHitSound0;
    public AudioClip enemyHitSound1;

    public AudioClip defeatSound;

    public AudioClip playerTakeDamage0;
    public AudioClip playerTakeDamage1;
    public AudioClip playerTakeDamage2;
    public AudioClip playerTakeDamage3;

    public AudioClip wallHit0;
    public AudioClip wallHit1;
    public AudioClip wallHit2;

    [Space]
    [Header("UI Sounds")]
    public AudioClip scoreHit123;
    public AudioClip scoreHit4;
    public AudioClip scoreStamp;
    public AudioClip scoreCount;
    public AudioClip upgrade;

    /// <summary>
    /// Holds only the fade started by stopGameMusic, so the next call can cancel it; fades started
    /// elsewhere are not tracked here.
    /// </summary>
    Coroutine fadeCoroutine;

    private void Awake()
    {
        if (i == null)
            i = this;
        else
            DestroyImmediate(gameObject);

        // Music sources start silent; playMenuMusic and playGameMusic raise them with fades.
        menuMusicSource.volume = gameMusicSource.volume = 0;
    }

    void Start()
    {
        StartCoroutine(LoadSondsManual());
    }

    /// <summary>
    /// Returns the first index from 5 up whose source is not playing. If all are busy, it adds an
    /// AudioSource to this GameObject and returns its index, so the pool grows to the peak number
    /// of overlapping effects and never shrinks.
    /// </summary>
    int getFreeAudioSourceID()
    {
        for (int i = 5; i < audioSources.Count; i++)
        {
            if (!audioSources[i].isPlaying)
                return i;
        }

        audioSources.Add(gameObject.AddComponent<AudioSource>());
        return audioSources.Count - 1; //last ID
    }

    /// <summary>
    /// Waits 0.1 s before each of five batches, so the loading is spread over about half a second
    /// after Start instead of a single frame.
    /// </summary>
    IEnumerator LoadSondsManual() {
        yield return new WaitForSeconds(0.1f);
        coinSound0.LoadAudioData();
        coinSound1.LoadAudioData();
        coinSound2.LoadAudioData();
        coinSound3.LoadAudioData();
        powerUpSound.LoadAudioData();
        yield return new WaitForSeconds(0.1f);
        powerUpOffSound.LoadAudioData();
        attackSound0.LoadAudioData();
        attackSound1.LoadAudioData();
        attackSound2.LoadAudioData();
        attackSound3.LoadAudioData();
        jumpSound0.LoadAudioData();
        jumpSound1.LoadAudioData();
        yield return new WaitForSeconds(0.1f);
        jumpSound2.LoadAudioData();
        jumpSound3.LoadAudioData();
        jumpSound4.LoadAudioData();
        slideSound0.LoadAudioData();
        slideSound1.LoadAudioData();
        slideSound2.LoadAudioData();
        fallSound0.LoadAudioData();
        fallSound1.LoadAudioData();
        yield return new WaitForSeconds(0.1f);
        enemyHitSound0.LoadAudioData();
        enemyHitSound1.LoadAudioData();
        defeatSound.LoadAudioData();
        playerTakeDamage0.LoadAudioData();
        playerTakeDamage1.LoadAudioData();
        yield return new WaitForSeconds(0.1f);
        playerTakeDamage2.LoadAudioData();
        playerTakeDamage3.LoadAudioData();
        wallHit0.LoadAudioData();
        wallHit1.LoadAudioData();
        wallHit2.LoadAudioData();
        resultJingle.LoadAudioData();
    }
    
    /// <summary>
    /// Returns at once when the saved sounds setting is off. pitchMod is added to the normal pitch
    /// of 1, e.g. -0.2 gives 0.8. Pitch and volume are set on every call because a reused source
    /// keeps the values from its last clip.
    /// </summary>
    void playClip(AudioClip clip, float pitchMod = 0) {
        if (!PlayerController.Data.sounds) return;

        var audioSource = audioSources[getFreeAudioSourceID()];
        audioSource.pitch = 1 + pitchMod;
        // A clip whose name contains "Coin" (case-sensitive) plays at 0.6 volume; every other clip
        // plays at full volume.
        if (clip.name.Contains("Coin"))
            audioSource.volume = 0.6f;
        else
            audioSource.volume = 1f;

        audioSource.clip = clip;
        audioSource.Play();
    }

    public void playUISound(UiSound sound) {
        switch (sound) {
            case UiSound.SCORE_HIT_123:
                playClip(scoreHit123);
                break;
            case UiSound.SCORE_HIT_4:
                playClip(scoreHit4);
                break;
            case UiSound.SCORE_COUNT:
                playClip(scoreCount);
                break;
            case UiSound.SCORE_STAMP:
                playClip(scoreStamp);
                break;
            case UiSound.UPGRADE:
                playClip(upgrade);
                break;
        }
    }

    /// <summary>
    /// Matches on the assigned clip, and a finished source keeps its clip, so finished sources are
    /// stopped too; Stop on them has no audible effect.
    /// </summary>
    public void stopScoreCountSound()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            if (audioSources[i].clip == scoreCount)
            {
                audioSources[i].Stop();
            }
        }
    }

    public void playCharacterSound(CharacterSound sound) {
        switch (sound) {
            case CharacterSound.JUMP:
                // Random.Range with ints excludes the upper bound, so this picks 0, 1 or 2;
                // jumpSound3 and jumpSound4 are played only for the double jump.
                switch (Random.Range(0, 3)) {
                    case 0:
                        playClip(jumpSound0);
                        break;
                    case 1:
                        playClip(jumpSound1);
                        break;
                    case 2:
                        playClip(jumpSound2);
                        break;
                }
                break;
            case CharacterSound.DOUBLE_JUMP:
                switch (Random.Range(0, 2)) {
                    case 0:
                        playClip(jumpSound3);
                        break;
                    case 1:
                        playClip(jumpSound4);
                        break;
                }
                break;
            case CharacterSound.SLIDE:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        playClip(slideSound0);
                        break;
                    case 1:
                        playClip(slideSound1);
                        break;
                    case 2:
                        playClip(slideSound2);
                        break;
                }
                break;
            case CharacterSound.FALL:
                // Values 0 to 49 out of 0 to 99 choose fallSound0, so each clip has an even
                // chance.
                if (Random.Range(0, 100) < 50)
                    playClip(fallSound0);
                else
                    playClip(fallSound1);
                break;
            case CharacterSound.HIT_ENEMY:
                // The integer range -40 to 29, divided by 100, gives an offset of -0.40 to 0.29,
                // so the clip plays at pitch 0.60 to 1.29.
                float pitch = Random.Range(-40, 30) / 100f;
                playClip(enemyHitSound0, pitch);
                break;
            case CharacterSound.ATTACK:
                switch (Random.Range(0, 4)) {
                    case 0:
                        playClip(attackSound0);
                        break;
                    case 1:
                        playClip(attackSound1);
                        break;
                    case 2:
                        playClip(attackSound2);
                        break;
                    case 3:
                        playClip(attackSound3);
                        break;
                }
                break;
            case CharacterSound.TAKE_DAMAGE:
                switch (Random.Range(0, 4)) {
                    case 0:
                        playClip(playerTakeDamage0);
                        break;
                    case 1:
                        playClip(playerTakeDamage1);
                        break;
                    case 2:
                        playClip(playerTakeDamage2);
                        break;
                    case 3:
                        playClip(playerTakeDamage3);
                        break;
                }
                break;
            case CharacterSound.COIN:
                switch (Random.Range(0, 4)) {
                    case 0:
                        playClip(coinSound0);
                        break;
                    case 1:
                        playClip(coinSound1);
                        break;
                    case 2:
                        playClip(coinSound2);
                        break;
                    case 3:
                        playClip(coinSound3);
                        break;
                }
                break;
            case CharacterSound.POWER_UP:
                playClip(powerUpSound);
                break;
            case CharacterSound.POWER_UP_OFF:
                playClip(powerUpOffSound);
                break;
            case CharacterSound.DEFEAT:
                playClip(defeatSound);
                break;
            case CharacterSound.WALL_HIT:
                switch (Random.Range(0, 3)) {
                    case 0:
                        playClip(wallHit0);
                        break;
                    case 1:
                        playClip(wallHit1);
                        break;
                    case 2:
                        playClip(wallHit2);
                        break;

                }
                break;
        }
    }

    /// <summary>
    /// Fades the menu track in over 0.2 s while game music is cut at once: with a time of 0, doFade
    /// skips its steps, sets the volume to 0 and stops the source.
    /// </summary>
    public void playMenuMusic() {
        menuMusicSource.Play();
        StartCoroutine(doFade(menuMusicSource, 1, 0.2f));
        stopGameMusic(0);
    }

    public void stopMenuMusic() {
        StartCoroutine(doFade(menuMusicSource, 0, 0.3f));
    }

    public void playGameMusic()
    {
        gameMusicSource.Play();
        // The menu fades out over 0.3 s while game music fades in over 1.5 s, so the two overlap
        // as a crossfade.
        stopMenuMusic(); //fade for a default value

        StartCoroutine(doFade(gameMusicSource, 1, 1.5f));
    }

    public void stopGameMusic(float delay = 0.3f)
    {
        // Cancels an earlier stop fade so that two coroutines don't push the same volume.
        if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(doFade(gameMusicSource, 0, delay));
        // Runs after the fade's first step has already set the volume to 1. The fade keeps
        // lowering the volume of the stopped source and calls Stop again when it reaches 0.
        gameMusicSource.Stop();
    }

    public void playResultMusic() {
        StartCoroutine(resultJingleCrossfade());
    }

    /// <summary>
    /// Lowers game music to 0.8 while the jingle plays on pool source 0, then restores full volume
    /// after 1.9 s.
    /// </summary>
    IEnumerator resultJingleCrossfade() {
        gameMusicSource.volume = 0.8f;
        audioSources[0].clip = resultJingle;
        audioSources[0].Play();

        yield return new WaitForSeconds(1.9f);
        gameMusicSource.volume = 1;
    }

    /// <summary>
    /// Changes the volume once per frame. The step count is time over the current frame time, e.g.
    /// 0.3 s at 0.02 s per frame gives 15 steps of 1/15 each. Targets 0 and 1 first reset the
    /// volume to the opposite end, so the fade covers the full range; any other target starts from
    /// the current volume.
    /// </summary>
    IEnumerator doFade(AudioSource audioSource, float finalValue, float time){
        float steps = time / Time.deltaTime;
        if (finalValue == 0)
            audioSource.volume = 1;
        else if (finalValue == 1)
            audioSource.volume = 0;

        float deltaChange = 1.0f / steps;
        // A fractional count runs one extra pass, e.g. 15.5 steps loops 16 times. The assignment
        // after the loop sets the exact target, and a time of 0 skips the loop.
        for (int i = 0; i < steps; i++) {
            if(audioSource.volume < finalValue)
                audioSource.volume += deltaChange;
            else
                audioSource.volume -= deltaChange;

            yield return new WaitForEndOfFrame();
        }

        audioSource.volume = finalValue;
        // Reaching 0 stops the source, so a later fade-in needs Play first, which the play methods
        // call before fading.
        if (finalValue == 0)
            audioSource.Stop();
    }

    /// <summary>
    /// Mute silences the sources without pausing them, so after UnMuteAllSounds they are heard from
    /// wherever playback has reached.
    /// </summary>
    public void MuteAllSounds() {
        for(int i = 0; i < audioSources.Count; i++)
        {
            gameMusicSource.mute = true;
            menuMusicSource.mute = true;
            audioSources[i].mute = true;
        }
    }

    public void UnMuteAllSounds()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            gameMusicSource.mute = false;
            menuMusicSource.mute = false;
            audioSources[i].mute = false;
        }
    }
}
