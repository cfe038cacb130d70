/*
 * Manages background music and sound effects through one static instance. Only one BgmPlayer
 * exists at a time. Calling PlayMusic while it exists queues the track and starts a fade, and
 * Update later stops the player and starts the queued track. LoadSoundEffect returns an index into
 * m_SampleData, which every other sample call uses. Each entry is a struct, so setters copy it,
 * change it and reinsert it. Update must be called every frame: it runs the music fade and timer,
 * and it starts, attenuates and stops 3D samples by squared distance to the listener.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

#endregion

namespace Cubixx_Mobile
{
	//! The main sound class
	public class CSoundEngine
	{
		/// <summary>
		/// The instance is built at type initialisation, which creates all seven Bgm objects.
		/// </summary>
		static readonly CSoundEngine _singletonInstance = new CSoundEngine ();
		
		bool m_Paused;
		bool m_MusicFadeOut;
		float m_MusicFadeVol;
		
		float m_MusicVol;
		float m_SFXVol;

		BgmPlayer m_BGMPlayer;
		/// <summary>
		/// A countdown timer: while it is positive the music stays muted, and once it goes below
		/// zero Update restores the saved music volume.
		/// </summary>
		float m_FuckingMusicBodge;
		
		Vector3 m_ListenerPos = new Vector3 (0.0f, 0.0f, 0.0f);

		/// <summary>
		/// Title and Track1–6 map onto bgms indices 0–6; the three values after Track6 are markers
		/// and not array slots.
		/// </summary>
		public enum e_SE_MusicTracks
		{
			e_SEMT_Title,
			e_SEMT_Track1,
			e_SEMT_Track2,
			e_SEMT_Track3,
			e_SEMT_Track4,
			e_SEMT_Track5,
			e_SEMT_Track6,

			e_SEMT_TrackCount,
			e_SEMT_RandomGameTrack,
			e_SEMT_None
		}
		
		/// <summary>
		/// Loop types for LoadSoundEffect's loop_type; menu sounds play once.
		/// </summary>
		public static class e_SFX_Types
		{
			public const int e_SFX_Menu = 0;
		}
		
		e_SE_MusicTracks m_LastMusicTrack;
		e_SE_MusicTracks m_QueuedMusicTrack = e_SE_MusicTracks.e_SEMT_None;
		
		Bgm[] bgms = new Bgm[7];

	    /// <summary>
	    /// The struct is copied on read, so field changes need reinsertion. The player list is a
	    /// shared reference, so changes to it show up without that step.
	    /// </summary>
	    struct s_SE_EffectData
		{
			public bool m_3dSound;
			public Vector3 m_3DPos;
			public float m_FadeDist;
			public int m_LoopFlag;
			public string m_FileName;
			public Sound m_BaseSound;
			public List <SoundPlayer> m_SoundPlayerList;
			public float m_Volume;
			
		};
		
		List <s_SE_EffectData> m_SampleData = new List <s_SE_EffectData> ();

		CSoundEngine ()
		{
			m_MusicVol = 1.0f;
			m_SFXVol = 1.0f;
			
			bgms[0] = new Bgm ("/Application/Sound/Title_Music.mp3");
			bgms[1] = new Bgm ("/Application/Sound/Music_1.mp3");
			bgms[2] = new Bgm ("/Application/Sound/Music_2.mp3");
			bgms[3] = new Bgm ("/Application/Sound/Music_3.mp3");
			bgms[4] = new Bgm ("/Application/Sound/Music_4.mp3");
			bgms[5] = new Bgm ("/Application/Sound/Music_5.mp3");
			bgms[6] = new Bgm ("/Application/Sound/Music_6.mp3");
		}

		public static void SetMusicBodge (float mb)
		{
			_singletonInstance.m_FuckingMusicBodge = mb;
			_singletonInstance.BodgeMusicVolume (0.0f);
		}
		
		
		void BodgeMusicVolume (float bmv)
		{
			// This overwrites the stored m_MusicVol as well as the player's volume.
			_singletonInstance.m_MusicVol = bmv;
			
			if (_singletonInstance.m_BGMPlayer != null)
			{
				_singletonInstance.m_BGMPlayer.Volume = _singletonInstance.m_MusicVol;
			}
		}

		
		public static float GetSFXVol ()
		{
			return _singletonInstance.m_SFXVol;
		}
		
		public static float GetMusicVol ()
		{
			return _singletonInstance.m_MusicVol;
		}
		
		public static void SetVolumes (float sfx, float music)
		{
			_singletonInstance.m_MusicVol = music;
			_singletonInstance.m_SFXVol = sfx;
			
			if (_singletonInstance.m_BGMPlayer != null)
			{
				// The volume is only pushed to a player that is currently playing.
				if (_singletonInstance.m_BGMPlayer.Status == BgmStatus.Playing)
				{
					_singletonInstance.m_BGMPlayer.Volume = music;		
				}
			}
		}

		public static void PlayMusic (e_SE_MusicTracks track_id = e_SE_MusicTracks.e_SEMT_RandomGameTrack)
		{
			if (_singletonInstance.m_BGMPlayer == null)
			{
				if (track_id == e_SE_MusicTracks.e_SEMT_RandomGameTrack)
				{
					track_id = _singletonInstance.m_LastMusicTrack;

					// Tracks are redrawn from 1 to TrackCount-1 until one differs from the last
					// track played.
					while (track_id == _singletonInstance.m_LastMusicTrack)
					{
						track_id = (e_SE_MusicTracks) CUtility.RandRange (1, (int) e_SE_MusicTracks.e_SEMT_TrackCount - 1);
					}
				}
				
				_singletonInstance.m_BGMPlayer = _singletonInstance.bgms[(int) track_id].CreatePlayer ();
				_singletonInstance.m_BGMPlayer.Loop = true;
				
				// The music bodge sets m_MusicVol to 0, so the track starts silent and regains the
				// saved volume after about 15 Update calls.
				SetMusicBodge (0.5f);
				
				_singletonInstance.m_BGMPlayer.Volume = _singletonInstance.m_MusicVol;
				_singletonInstance.m_BGMPlayer.Play ();
				_singletonInstance.m_MusicFadeOut = false;
				_singletonInstance.m_MusicFadeVol = 1.0f;
				
				_singletonInstance.m_LastMusicTrack = track_id;
			}
			else //! BGM Already playing, we need to stop it then play the new track
			{
				// The queued id is stored as given, so a random request is only resolved when the
				// queued track actually starts.
				_singletonInstance.m_QueuedMusicTrack = track_id;
				_singletonInstance.m_MusicFadeOut = true;
			}
		}
		
		public static void StopMusic (bool immediate = false)
		{
			if (_singletonInstance.m_BGMPlayer != null)
			{
				if (immediate == true)
				{
			   		_singletonInstance.m_BGMPlayer.Stop ();
	
					_singletonInstance.m_BGMPlayer.Dispose ();
					_singletonInstance.m_BGMPlayer = null;
					_singletonInstance.m_MusicFadeOut = false;

					if (_singletonInstance.m_QueuedMusicTrack != e_SE_MusicTracks.e_SEMT_None)
					{
						// m_BGMPlayer is now null, so PlayMusic starts the queued track
						// immediately instead of queueing it again.
						PlayMusic (_singletonInstance.m_QueuedMusicTrack);
						_singletonInstance.m_QueuedMusicTrack = e_SE_MusicTracks.e_SEMT_None;
					}
				}
				else
				{
					_singletonInstance.m_MusicFadeOut = true;
				}
			}
		}
		
		public static void Update()
		{
			if (_singletonInstance.m_FuckingMusicBodge > 0.0f)
			{
				// The step is fixed per call, not per second, so a value of 0.5 lasts about 15
				// frames.
				_singletonInstance.m_FuckingMusicBodge -= 0.03333f;
				if (_singletonInstance.m_FuckingMusicBodge < 0.0f)
				{
					_singletonInstance.BodgeMusicVolume (CSaveManager.GetMusicVol ());	
				}
			}
			
			if (_singletonInstance.m_Paused == false)
			{
				int sc = _singletonInstance.m_SampleData.Count;
				for (int i = 0; i < sc; i++)
				{
					var sample = _singletonInstance.m_SampleData[i];
					if (sample.m_3dSound == true)
					{
						float FadeFactor;
						float FadeDistSquared, dist;
							
						// Squared distances avoid a square root, and attenuation is linear in
						// squared distance. For fade distance 10 and distance 5, the factor is
						// 25/100, giving volume 0.75 × SFX volume.
						dist = (sample.m_3DPos - _singletonInstance.m_ListenerPos).LengthSquared ();
						FadeDistSquared = sample.m_FadeDist * sample.m_FadeDist;
		
						if (sample.m_SoundPlayerList.Count > 0)
						{
							foreach (var sound_player in sample.m_SoundPlayerList)
							{
								if (sound_player.Status == SoundStatus.Playing)
								{
									if (dist >= FadeDistSquared)
									{ 
										// StopSample clears the list being enumerated; the break
										// leaves the foreach before the enumerator is advanced
										// again.
										StopSample (i);
										break;
									}
									
									FadeFactor = (dist) / FadeDistSquared;
									float new_vol = (1.0f - FadeFactor) * _singletonInstance.m_SFXVol;
									
									sound_player.Volume = new_vol;
								}
							}
						}
						else if (dist < FadeDistSquared)
						{
							// The player is created paused and started at volume 0, and the next
							// Update gives it its distance-based volume.
							PlaySample (i, true);
							
							foreach (var sound_player in sample.m_SoundPlayerList)
							{
								sound_player.Volume = 0.0f;
								sound_player.Play ();
							}
						}
					}
				}
			}
			
			if (_singletonInstance.m_MusicFadeOut == true)
			{
				_singletonInstance.m_MusicFadeVol -= 0.03333f;
				// The fade is scaled by the user's music volume and clamped at zero; starting from
				// 1 it lasts about 30 calls.
				_singletonInstance.m_BGMPlayer.Volume = Math.Max (0.0f, _singletonInstance.m_MusicFadeVol * _singletonInstance.m_MusicVol);
				
				if (_singletonInstance.m_MusicFadeVol <= 0.0f)
				{
					StopMusic (true);
					_singletonInstance.m_MusicFadeOut = false;
				}
			}
			
		}
		

		//! Loads in a sound effect, extra param to make it play in 3d
		public static int LoadSoundEffect (string file_name, bool is3d = false, int loop_type = 0)
		{
			// The last matching file name wins, and its Sound is shared. A new entry is still
			// appended, so loading the same file twice gives two ids.
			int already_exists = -1;
			for (int i = 0; i < _singletonInstance.m_SampleData.Count; i++)
			{
				if (string.Compare (_singletonInstance.m_SampleData[i].m_FileName, file_name) == 0)
				{
					already_exists = i;
				}
			}
			
			s_SE_EffectData new_se_data = new s_SE_EffectData ();
			new_se_data.m_3dSound = is3d;
			new_se_data.m_LoopFlag = loop_type;
			// A far-away sentinel position keeps a new 3D sample out of range until SetEffectPos
			// places it.
			new_se_data.m_3DPos = new Vector3 (-999999.0f, -999999.0f, -9999999.0f);
			new_se_data.m_FadeDist = 1.0f;
			new_se_data.m_FileName = file_name;

			if (already_exists < 0)
			{
				new_se_data.m_BaseSound = new Sound (file_name);
			}
			else
			{
				new_se_data.m_BaseSound = _singletonInstance.m_SampleData[already_exists].m_BaseSound;
			}

			new_se_data.m_Volume = 1.0f;
			new_se_data.m_SoundPlayerList = new List <SoundPlayer> ();

			_singletonInstance.m_SampleData.Add (new_se_data);
		
			return _singletonInstance.m_SampleData.Count - 1;
		}


		//! Self explanatory
		public static bool IsPlaying (int id)
		{
			if (_singletonInstance.m_SampleData[id].m_SoundPlayerList.Count > 0)
			{
				foreach (var sound_player in _singletonInstance.m_SampleData[id].m_SoundPlayerList)
				{
					if (sound_player.Status == SoundStatus.Playing)
					{
						return true;	
					}
				}
			}
			return false;
		}

		//! Plays a sound effect
		public static void PlaySample (int id, bool pause_play = false)
		{
			if (_singletonInstance.m_Paused == false)
			{
				s_SE_EffectData sample = _singletonInstance.m_SampleData[id];
				
				float new_vol  = Math.Max (0.0f, Math.Min (sample.m_Volume * _singletonInstance.m_SFXVol, 1.0f));
			
				// Stopped players are disposed and removed first, iterating backwards so RemoveAt
				// does not skip entries.
				for (int i = sample.m_SoundPlayerList.Count - 1; i >= 0; i--)
				{	
					if (sample.m_SoundPlayerList[i].Status == SoundStatus.Stopped)
					{
						sample.m_SoundPlayerList[i].Dispose ();
						sample.m_SoundPlayerList.RemoveAt (i);
					}
				}
				
				// Each call adds another player, so the same sample can overlap itself.
				SoundPlayer sp = sample.m_BaseSound.CreatePlayer ();
				sp.Loop = (sample.m_LoopFlag > 0);
				sp.Volume = new_vol;
				
				if (pause_play == false)
				{
					sp.Play ();
				}
				
				sample.m_SoundPlayerList.Add (sp);
			}
		}


		public static void SetVolume (int sample, float new_vol)
		{
			var data = _singletonInstance.m_SampleData[sample];
			// The sample volume is clamped to 0–1 and multiplied by the global SFX volume for
			// every live player.
			data.m_Volume = Math.Max (0.0f, Math.Min (new_vol, 1.0f));
			
			foreach (var sound_player in data.m_SoundPlayerList)
			{
				sound_player.Volume = data.m_Volume * _singletonInstance.m_SFXVol;				
			}

			_singletonInstance.m_SampleData.RemoveAt (sample);
			_singletonInstance.m_SampleData.Insert (sample, data);
		}
				
		public static void SetMusicVolume (float new_vol)
		{
			if (_singletonInstance.m_BGMPlayer != null)
			{
				// The value is relative, because it is multiplied by the stored music volume;
				// pause uses 0.25 and resume uses 1.
				_singletonInstance.m_BGMPlayer.Volume = new_vol * _singletonInstance.m_MusicVol;
			}
		}
		
		//! Self explanatory
		public static void StopSample (int id)
		{
			var sample = _singletonInstance.m_SampleData[id];
			
			foreach (var sound_player in sample.m_SoundPlayerList)
			{
				sound_player.Stop ();
				sound_player.Dispose ();
			}
			
			sample.m_SoundPlayerList.Clear ();
			
			// Moving the sample back to the sentinel stops Update from restarting it straight
			// away.
			sample.m_3DPos = new Vector3 (-999999.0f, -999999.0f, -9999999.0f);
			

			_singletonInstance.m_SampleData.RemoveAt (id);
			_singletonInstance.m_SampleData.Insert (id, sample);
		}


		//! Self explanatory
		public static void StopAll3DSounds ()
		{
			int sc = _singletonInstance.m_SampleData.Count;
			for (int i = 0; i < sc; i++)
			{
				s_SE_EffectData sample = _singletonInstance.m_SampleData[i];
				if (sample.m_3dSound)
				{
					// 3D samples are only moved out of range here; the next Update stops any that
					// are still playing.
					sample.m_3DPos = new Vector3 (-999999.0f, -999999.0f, -9999999.0f);
					
					_singletonInstance.m_SampleData.RemoveAt (i);
					_singletonInstance.m_SampleData.Insert (i, sample);
				}
			}
		}

		//! Sets the position of a sample
		public static void SetEffectPos (int id, Vector3 pos)
		{
			s_SE_EffectData sample = _singletonInstance.m_SampleData[id];
			sample.m_3DPos = pos;

			_singletonInstance.m_SampleData.RemoveAt (id);
			_singletonInstance.m_SampleData.Insert (id, sample);
		}

		//! Self explanatory
		public static void SetEffectFadeDist (int id, float fd)
		{
			s_SE_EffectData sample = _singletonInstance.m_SampleData[id];
			sample.m_FadeDist = fd;

			_singletonInstance.m_SampleData.RemoveAt (id);
			_singletonInstance.m_SampleData.Insert (id, sample);
		}


		//! Self explanatory
		public static void SetListenerPos (Vector3 pos)
		{
			_singletonInstance.m_ListenerPos = pos;
		}

		//! Self explanatory
		public static void SetPaused (bool paused)
		{
			if (paused == true)
			{
				// Every player is stopped. Non-3D players are kept in their lists so they can
				// resume later.
				foreach (var sample in _singletonInstance.m_SampleData)
				{
					foreach (var sound_player in sample.m_SoundPlayerList)
					{
						sound_player.Stop ();
						if (sample.m_3dSound)
						{
							sound_player.Dispose ();
						}
					}

					if (sample.m_3dSound)
					{
						// 3D players are disposed and dropped on pause; Update recreates them by
						// distance after unpause.
						sample.m_SoundPlayerList.Clear ();
					}
				}
				
				SetMusicVolume (0.25f);
			}
			else
			{
				foreach (var sample in _singletonInstance.m_SampleData)
				{
					if (sample.m_3dSound == false)
					{
						foreach (var sound_player in sample.m_SoundPlayerList)
						{
							// Only players whose Position is still short of Length are restarted.
							if (sound_player.Position < sound_player.Length)
							{
								sound_player.Play ();
							}
						}
					}
				}
				
				SetMusicVolume (1.0f);
			}
			
			// The flag is set last. While it is true, PlaySample does nothing and Update skips all
			// 3D handling.
			_singletonInstance.m_Paused = paused;
		}
	}
}
