/*
 * Plays music and sound clips through EazySoundManager. Each call first checks an on/off flag in
 * PlayerPrefs, where a missing flag counts as on (1).
 */
using Hellmade.Sound;
using UnityEngine;

public class SoundManager : SingletonMono<SoundManager>
{
    public float maxvolumeBGM = 1;

    // Start is called before the first frame update
    void Start()
    {
     
    }

    public void PlayMusic(AudioClip clip, float volum = 0.5f)
    {


        if(PlayerPrefs.GetInt(Constant.MusicKey, 1) == 1)
        {
            EazySoundManager.PlayMusic(clip, volum, true, false, 5, 0.5f);
        }
        else
        {
            // When music is off, the clip is still started, looped, and then paused at once.
            uint audioID = EazySoundManager.PlayMusic(clip, volum,
             true, false, 5, 0.5f);
            EazySoundManager.GetMusicAudio(audioID).Pause();
        }
    }

    public void PlaySound(AudioClip clip, float volum = 0.75f)
    {

        if (PlayerPrefs.GetInt(Constant.SoundKey, 1) == 1)
        {
            EazySoundManager.PlaySound(clip,volum);
        }
        else
        {
            // When sound is off, the clip is likewise started and then paused.
            uint audioID = EazySoundManager.PlaySound(clip, volum);
            EazySoundManager.GetSoundAudio(audioID).Pause();
        }

    }

}
