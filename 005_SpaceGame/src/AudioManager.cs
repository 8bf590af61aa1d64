/*
 * Wraps the XACT audio engine as a game component: Initialize loads the engine and its banks, and
 * Dispose releases them. Positional sounds started through Play3DCue are tracked in a list. Each
 * Update refreshes their Distance variable and 3D settings, moves the wrappers of stopped cues
 * into a pool, then ticks the engine. Plain cues go straight to the sound bank and are not
 * tracked. One shared emitter and the public listener feed every 3D calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Velronor.GUI.DebugMenu;

namespace SpaceGame
{
    public class AudioManager
        : GameComponent
    {
        AudioEngine audioEngine;
        WaveBank waveBank;
        WaveBank waveBankMusic;
        SoundBank soundBank;

        /// <summary>
        /// Shows how many 3D cues were tracked at the start of the last Update, counted before
        /// stopped cues are removed.
        /// </summary>
        [DebugMenuItemDisplay("Audio.Active 3D Cues")]
        public static int Active3DCues = 0;

        [DebugMenuItemBoolean("Audio.3D Cue Playback",
            Velronor.GUI.DebugMenu.DefaultBooleanNames.EnabledDisabled)]
        public static bool Play3DCues = true;

        public AudioListener Listener {
            get { return listener; }
        }
        /// <summary>
        /// Callers move this listener. Its position drives both the 2000-unit cutoff and the
        /// Distance variable.
        /// </summary>
        AudioListener listener = new AudioListener();

        /// <summary>
        /// One emitter serves every cue: Apply3D copies the game object's values into it before
        /// each call.
        /// </summary>
        AudioEmitter emitter = new AudioEmitter();
        List<Cue3D> activeCues = new List<Cue3D>();
        /// <summary>
        /// Wrappers from stopped cues are kept here so Play3DCue can reuse them instead of
        /// allocating.
        /// </summary>
        Stack<Cue3D> cuePool = new Stack<Cue3D>();

        private class Cue3D
        {
            public Cue Cue;
            public IAudioEmitter Emitter;
        }

        public AudioManager(Game game)
            : base(game)
        {
            // Apply3D never copies Up, so it is set once here.
            emitter.Up = Vector3.Up;
        }

        public override void Initialize()
        {
            // The engine must exist before the banks, which are built on it. The music bank uses
            // the offset and packet-size constructor, which makes it a streaming wave bank.
            audioEngine = new AudioEngine(@"Content\Audio\space.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            waveBankMusic = new WaveBank(audioEngine, @"Content\Audio\Wave Bank Music.xwb",0, 16);
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Banks are released before the engine they depend on.
                    if (soundBank != null)
                        soundBank.Dispose();
                    if (waveBank != null)
                        waveBank.Dispose();
                    if (waveBankMusic != null)
                        waveBankMusic.Dispose();
                    if (audioEngine != null)
                        audioEngine.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override void Update(GameTime gameTime)
        {
            int i = 0;

            Active3DCues = activeCues.Count;

            // The index advances only when a cue is kept, because RemoveAt shifts the next entry
            // into slot i.
            while (i < activeCues.Count)
            {
                var cur = activeCues[i];

                cur.Cue.SetVariable("Distance", (cur.Emitter.Position -
                    listener.Position).Length());

                // A stopped cue is disposed and its wrapper pooled; Play3DCue later gives the
                // wrapper a fresh Cue.
                if (cur.Cue.IsStopped)
                {
                    cur.Cue.Dispose();
                    cuePool.Push(cur);
                    activeCues.RemoveAt(i);
                }
                else
                {
                    Apply3D(cur);
                    ++i;
                }
            }

            audioEngine.Update();
            base.Update(gameTime);
        }

        public Cue Play3DCue(String cueName, IAudioEmitter emitter)
        {
            if (!Play3DCues)
                return null;

            // Beyond 2000 units nothing plays and null is returned, so callers must handle null.
            if (Vector3.Distance(emitter.Position, this.listener.Position) > 2000)
                return null;   // volume is 0, don't play it

            Cue3D val;
            if (cuePool.Count > 0)
            {
                val = cuePool.Pop();
            }
            else
            {
                val = new Cue3D();
            }

            val.Cue = soundBank.GetCue(cueName);
            val.Emitter = emitter;

            // Position is applied before Play, so the sound is placed correctly from its first
            // audible frame.
            Apply3D(val);

            val.Cue.Play();

            activeCues.Add(val);

            return val.Cue;
        }

        public void PlayCue(string cueName)
        {
            soundBank.PlayCue(cueName);
        }

        public void PlayMenuClickCue()
        {
            PlayCue("menu_click");
        }

        public void PlayMenuAcceptCue()
        {
            PlayCue("menu_accept");
        }

        public void PlayMenuDenyCue()
        {
            PlayCue("menu_deny");
        }

        public void SetCategoryVolume(string category, float volume)
        {
            audioEngine.GetCategory(category).SetVolume(volume);
        }

        public Cue GetCue(string name)
        {
            try
            {
                // An unknown cue name makes GetCue throw; the catch turns that into null.
                return soundBank.GetCue(name);
            }
            catch
            {
                return null;
            }
        }

        public void StopAllSounds()
        {
            // Only cues in the tracked 3D list are touched; cues started through PlayCue keep
            // playing.
            int i = 0;
            while (i < activeCues.Count)
            {
                var cur = activeCues[i++];

                if (!cur.Cue.IsDisposed ||
                    !cur.Cue.IsStopped ||
                    !cur.Cue.IsStopping)
                {

                    cur.Cue.Stop(AudioStopOptions.AsAuthored);
                }
            }
        }

        void Apply3D(Cue3D cue3D)
        {
            
            emitter.Position = cue3D.Emitter.Position;
            emitter.Forward = cue3D.Emitter.Forward;
            emitter.Velocity = cue3D.Emitter.Velocity;

            cue3D.Cue.Apply3D(listener, emitter);
            

            
        }
    }
}
