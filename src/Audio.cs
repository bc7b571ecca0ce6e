/*
 * Loads named sound effects and three looping music tracks, then controls music by volume.
 * StartMusic plays all three tracks at once, and ToggleAction and StopMusic afterwards only change
 * their volumes, so switching modes never restarts a track. LoadContent must run first, because
 * the music instances stay null until then.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace CellularWarfare
{
    public static class Audio
    {
        public static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        public static Dictionary<string, SoundEffect> musics = new Dictionary<string, SoundEffect>();

        public static SoundEffectInstance mainMusic = null;
        public static SoundEffectInstance actionMusic = null;
        public static SoundEffectInstance menuMusic = null;

        /// <summary>
        /// Call this only once, since Dictionary.Add throws on the duplicate keys a second call
        /// would add.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            // LOAD SOUNDS
            sounds.Add("kill", content.Load<SoundEffect>("Audio/kill"));
            sounds.Add("victory", content.Load<SoundEffect>("Audio/CellularVictory"));

            // LOAD SONGS
            musics.Add("main1", content.Load<SoundEffect>("Audio/CellularWarfare_nodrum")); // "Main Theme"
            musics.Add("action1", content.Load<SoundEffect>("Audio/CellularWarfare_drumonly")); // "Action"
            musics.Add("menu1", content.Load<SoundEffect>("Audio/CellularWarfare_menu")); // "Menu"

            mainMusic = musics["main1"].CreateInstance();
            actionMusic = musics["action1"].CreateInstance();
            menuMusic = musics["menu1"].CreateInstance();

            // Looping keeps every track running, so the volume switches below can bring any of
            // them in at any time.
            mainMusic.IsLooped = true;
            actionMusic.IsLooped = true;
            menuMusic.IsLooped = true;
        }

        public static void PlaySound (string sound)
        {
            // Names that were never loaded are ignored without an error.
            if (sounds.ContainsKey(sound))
            {
                sounds[sound].Play();
            }
        }

        public static void StartMusic(bool isAction = false)
        {
            // The mix is set before Play, so no track starts at the wrong volume.
            ToggleAction(isAction);
            mainMusic.Play();
            actionMusic.Play();
            menuMusic.Play();
        }

        public static void StopMusic()
        {
            // This mutes the tracks without stopping them, so ToggleAction can bring them back.
            menuMusic.Volume = 0f;
            mainMusic.Volume = 0f;
            actionMusic.Volume = 0f;
        }

        public static void ToggleAction(bool isAction, bool actionOnly = false, bool menu = false)
        {
            // isAction takes priority over actionOnly, and actionOnly over menu. For example,
            // ToggleAction(false, true) gives main 0, action 0.5 and menu 0, while passing all
            // false gives main 1 and the others 0.
            menuMusic.Volume = 0f;
            mainMusic.Volume = 1f;

            if (isAction) actionMusic.Volume = 1f;
            else if (actionOnly)
            {
                actionMusic.Volume = 0.5f;
                mainMusic.Volume = 0f;
            }
            else if (menu)
            {
                actionMusic.Volume = 0f;
                mainMusic.Volume = 0f;
                menuMusic.Volume = 1f;
            }
            else actionMusic.Volume = 0f;
        }
    }
}
