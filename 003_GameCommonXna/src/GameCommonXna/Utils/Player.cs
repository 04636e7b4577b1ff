/*
 * Wraps an XACT audio engine, wave bank and sound bank loaded from one folder, playing one looping
 * music cue plus fire-and-forget effect cues. Update must run every frame, since it advances the
 * engine and replaces a stopped music cue with a new cue of the same name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace GameCommonXna.Utils
{
	public class Player
	{
		AudioEngine engine;
		WaveBank waveBank;
		SoundBank soundBank;
		AudioCategory category;
		float volume;
		Cue bgm;

		public Player(string path, string name)
		{
			// The settings file is path\name.xgs; both banks use fixed names in the same folder.
			engine = new AudioEngine(path + @"\" + name + ".xgs");
			try
			{
				waveBank = new WaveBank(engine, path + @"\Wave Bank.xwb");
			}
			catch (InvalidOperationException)
			{
				// If the in-memory load fails, the bank is opened again with the streaming
				// constructor, at offset 0 with packet size 16.
				waveBank = new WaveBank(engine, path + @"\Wave Bank.xwb", 0, 16);
			}
			soundBank = new SoundBank(engine, path + @"\Sound Bank.xsb");
			category = engine.GetCategory("Default");
			volume = 1f;
		}

		public void Update()
		{
			if ((bgm != null) && bgm.IsStopped)
			{
				// A stopped cue cannot be played again, so a fresh cue is fetched by name. This is
				// how the music loops, and StopBGM clears bgm to end it.
				bgm = soundBank.GetCue(bgm.Name);
				bgm.Play();
			}
			engine.Update();
		}

		public void SetVolume(float volume)
		{
			// Clamped to the range 0 to 2 and applied to the Default category, so it affects every
			// cue of this player in that category.
			volume = MathHelper.Clamp(volume, 0f, 2f);
			this.volume = volume;
			category.SetVolume(volume);
		}

		public float GetVolume()
		{
			return volume;
		}

		public void Stop()
		{
			category.Stop(AudioStopOptions.AsAuthored);
			// Cleared so that Update does not restart the music.
			bgm = null;
		}

		public void Pause()
		{
			category.Pause();
		}

		public void Resume()
		{
			category.Resume();
		}

		public void PlayBGM(String name)
		{
			StopBGM();
			bgm = soundBank.GetCue(name);
			bgm.Play();
		}

		public void StopBGM()
		{
			if (bgm != null)
			{
				bgm.Stop(AudioStopOptions.AsAuthored);
				bgm = null;
			}
		}

		public void PauseBGM()
		{
			if (bgm != null)
			{
				bgm.Pause();
			}
		}

		public void ResumeBGM()
		{
			if (bgm != null)
			{
				bgm.Resume();
			}
		}

		public Cue PlaySE(String name)
		{
			// Each call fetches a new cue, so effects can overlap; the caller gets the cue back.
			Cue cue = soundBank.GetCue(name);
			cue.Play();
			return cue;
		}
	}
}
