/*
 * Plays music and sound effects and keeps their volumes in the game state's player preferences.
 * Callers change a target music volume rather than the source itself; Update moves the music
 * source toward it in 0.05 steps every 0.1 seconds, which fades music in from the zero set in
 * Awake. Sound effects play through one source, and each clip name is throttled to once per 0.1
 * seconds. Mute stores the current volumes and sets both to zero, and unmuting restores them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : Singleton<AudioController>
{
    public AudioSource MusicPlayer;
    public AudioSource SFXPlayer;

    public AudioClip ErrorSFX, AchievementSFX, SelectSFX, ShootSFX;

    private float targetMusicPlayerVolume;
    private float sfxPlayerVolume;
    private float mutedMusicVolume;
    private float mutedSFXVolume;
    private bool muted;
    private float timeSinceUpdate;
    /// <summary>
    /// Keyed by clip name, so two clips with the same name share one throttle.
    /// </summary>
    private Dictionary<string, DateTime> lastPlayedTimes = new Dictionary<string, DateTime>();
    // Prevents sound spam from burgeoning UI controls at Saturn
    private float soundSpamLimiter = 0.1f;

    private float updateFrequency = 0.1f;

    protected override void Awake()
    {
        base.Awake();

        MusicPlayer.volume = 0f;
    }

    private void Update()
    {
        timeSinceUpdate += Time.deltaTime;
        if (timeSinceUpdate >= updateFrequency)
        {
            timeSinceUpdate = 0;
            
            // For example, from 0 toward a target of 0.5 takes about ten steps, roughly one
            // second; stepping stops once within 0.05 of the target.
            if (Mathf.Abs(MusicPlayer.volume - targetMusicPlayerVolume) > 0.05f)
                MusicPlayer.volume += MusicPlayer.volume > targetMusicPlayerVolume ? -0.05f : 0.05f;
        }
    }

    protected override void GameStateChanged(GameState gs)
    {
        base.GameStateChanged(gs);
        // Both volumes default to 0.5 when no preference is stored.
        float volume = GS.GetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.5f);
        targetMusicPlayerVolume = volume;

        float sfxVolume = GS.GetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.5f);
        SFXPlayer.volume = sfxVolume;
    }

    public void Mute(bool mute)
    {
        // A repeated call changes nothing, so a second mute keeps the saved volumes.
        if (mute == muted)
            return;
        muted = mute;
        if (mute)
        {
            mutedMusicVolume = targetMusicPlayerVolume;
            mutedSFXVolume = SFXPlayer.volume;
            // These setters also write the preferences, so the stored volumes are zero while muted
            // and get the saved values back on unmute.
            SetMusicVolume(0);
            SetSFXVolume(0);
        }
        else
        {
            SetMusicVolume(mutedMusicVolume);
            SetSFXVolume(mutedSFXVolume);
        }
    }

    public void SetMusicVolume(float volume)
    {
        targetMusicPlayerVolume = volume;
        GS.SetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, volume);
    }

    public void SetSFXVolume(float volume)
    {
        SFXPlayer.volume = volume;
        GS.SetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, volume);
    }

    public static void PlaySFXClip(AudioClip clip, float volume = 1)
    {
        // If SFX is effectively off, don't waste time allocating resources for SFX
        if (Instance.SFXPlayer.volume < 0.1f)
            return;
        
        bool playSFX = true;
        if(Instance.lastPlayedTimes.ContainsKey(clip.name)) {
            var lastPlayed = Instance.lastPlayedTimes[clip.name];
            // DateTime.Now is wall clock time, so this throttle uses real time regardless of the
            // game's time scale.
            if ((DateTime.Now - lastPlayed).TotalSeconds < Instance.soundSpamLimiter) {
                playSFX = false;
            }
        }
        if(playSFX) {
            // The time is recorded only when the clip plays, so suppressed calls do not push the
            // next allowed play further back.
            Instance.lastPlayedTimes[clip.name] = DateTime.Now;
            Instance.SFXPlayer.PlayOneShot(clip, volume);
        }
    }

    public static void PlayErrorSFX()
    {
        PlaySFXClip(Instance.ErrorSFX);
    }

    public static void PlaySelectSFX()
    {
        PlaySFXClip(Instance.SelectSFX);
    }

    public static void PlayAchievementSFX()
    {
        PlaySFXClip(Instance.AchievementSFX);
    }

    public static void PlayShootSFX()
    {
        PlaySFXClip(Instance.ShootSFX);
    }
}
