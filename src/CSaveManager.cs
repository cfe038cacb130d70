/*
 * Keeps a ten-entry high score table with three-letter names, plus music and effect volumes, in
 * one static instance. LoadData must run before any other call, because it is what creates
 * m_SaveData. LoadData reads, and SaveData writes, a hand-built binary layout. For each of the ten
 * entries it holds an int score, an int name length and that many chars, followed by the music and
 * SFX volumes as floats. AddNewScore and SetVols (when save is true) write the whole file again.
 */
#region Using Statements

using System;
using System.IO;
using System.Runtime.Serialization;

#endregion

namespace Cubixx_Mobile
{
	[Serializable]
	public class SaveData : ISerializable
	{
		/// <summary>
		/// Defaults are in descending order with index 0 the best, which GetPotentialScorePosition
		/// depends on.
		/// </summary>
		public int [] m_Scores = new int [10];
		
		public char [][] m_Names = new char[10][];
		
		public float m_MusicVol = 1.0f;
		public float m_SFXVol = 1.0f;
		
		public SaveData ()
		{
			m_Scores[0] = 5000000;
			m_Scores[1] = 4000000;
			m_Scores[2] = 3000000;
			m_Scores[3] = 2000000;
			m_Scores[4] = 1500000;
			m_Scores[5] = 1200000;
			m_Scores[6] = 1100000;
			m_Scores[7] = 1000000;
			m_Scores[8] = 500000;
			m_Scores[9] = 250000;
			
			m_Names[0] = new char[] {'R', 'I', 'C'};
			m_Names[1] = new char[] {'M', 'A', 'V'};
			m_Names[2] = new char[] {'M', 'K', 'V'};
			m_Names[3] = new char[] {'P', 'J', 'C'};
			m_Names[4] = new char[] {'M', 'J', 'C'};
			m_Names[5] = new char[] {'S', 'T', 'U'};
			m_Names[6] = new char[] {'P', 'M', 'M'};
			m_Names[7] = new char[] {'A', 'K', 'T'};
			m_Names[8] = new char[] {'C', 'B', 'X'};
			m_Names[9] = new char[] {'L', '.', 'J'};
		}
		
		/// <summary>
		/// The key strings here must match the ones written in GetObjectData.
		/// </summary>
		public SaveData (SerializationInfo info, StreamingContext ctxt)
		{
			m_Scores = (int [])info.GetValue ("Scores", typeof (int []));
			m_Names = (char [][])info.GetValue ("Names", typeof (char [][]));
			m_MusicVol = (float)info.GetValue ("MusicVol", typeof (float));
			m_SFXVol = (float)info.GetValue ("SFXVol", typeof (float));
		}

		public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue ("Scores", m_Scores);
			info.AddValue ("Names", m_Names);
			info.AddValue ("MusicVol", m_MusicVol);
			info.AddValue ("SFXVol", m_SFXVol);
		}
	}


	public class CSaveManager
	{
		
		const string SAVE_FILE = "/Documents/savedata.dat";
		
		SaveData m_SaveData;
		
		static readonly CSaveManager _singleton_instance = new CSaveManager ();

		CSaveManager ()
		{
		
		}

		public static void LoadData ()
		{
			// Defaults are installed before reading, so a missing or bad file still leaves usable
			// data.
			_singleton_instance.m_SaveData = new SaveData ();
			
			if (File.Exists (SAVE_FILE))
			{  
				FileStream fStream = new FileStream (SAVE_FILE, FileMode.Open);
				BinaryReader reader = new BinaryReader (fStream);
				
				try
				{
					// Parsing goes into a separate instance that replaces the current data only if
					// every field was read.
					SaveData loaded = new SaveData ();
					bool valid = true;
					
					for (int i = 0; i < 10 && valid; i++)
					{
						loaded.m_Scores[i] = reader.ReadInt32 ();
						
						int name_length = reader.ReadInt32 ();
						// A name length outside 0–16 marks the file invalid, ending the loop and
						// keeping the defaults.
						if (name_length < 0 || name_length > 16)
						{
							valid = false;
						}
						else
						{
							loaded.m_Names[i] = reader.ReadChars (name_length);
						}
					}
					
					if (valid)
					{
						loaded.m_MusicVol = reader.ReadSingle ();
						loaded.m_SFXVol = reader.ReadSingle ();
						
						_singleton_instance.m_SaveData = loaded;
					}
				}
				catch (Exception)
				{
					//! Unreadable save file, keep the defaults
				}
				finally
				{
					// Closing the stream in finally also covers the path where a read throws.
					fStream.Close ();
				}
			}
		}


		public static void SaveData ()
		{
			if (_singleton_instance.m_SaveData != null)
			{
				// FileMode.Create truncates any existing file before the table is written.
				FileStream fStream = new FileStream (SAVE_FILE, FileMode.Create);
				BinaryWriter writer = new BinaryWriter (fStream);
				SaveData data = _singleton_instance.m_SaveData;
				
				for (int i = 0; i < 10; i++)
				{
					writer.Write (data.m_Scores[i]);
					
					// A null name is written with length 0, so the layout stays readable by
					// LoadData.
					char[] name = data.m_Names[i] ?? new char[0];
					writer.Write (name.Length);
					writer.Write (name);
				}
				
				writer.Write (data.m_MusicVol);
				writer.Write (data.m_SFXVol);
				
				writer.Flush ();
				fStream.Close ();
			}
		}
		
		public static SaveData GetSaveData ()
		{
			return _singleton_instance.m_SaveData;
		}
		
		
		public static float GetMusicVol ()
		{
			return _singleton_instance.m_SaveData.m_MusicVol;
		}
		
		public static float GetSFXVol ()
		{
			return _singleton_instance.m_SaveData.m_SFXVol;
		}
		
		/// <summary>
		/// The values go both into the save data and to the sound engine; the file is only written
		/// when save is true.
		/// </summary>
		public static void SetVols (float sfx, float music, bool save = false)
		{
			_singleton_instance.m_SaveData.m_SFXVol = sfx;
			_singleton_instance.m_SaveData.m_MusicVol = music;
			CSoundEngine.SetVolumes (sfx, music);
			
			if (save == true)
			{
				SaveData ();
			}
		}
		
		/// <summary>
		/// The first entry strictly lower than new_score is returned, so ties rank below existing
		/// scores. For example, 3000000 passes 5M, 4M and 3M and returns 3.
		/// </summary>
		public static int GetPotentialScorePosition (int new_score)
		{
			for (int i = 0; i < 10; i++)
			{
				if (_singleton_instance.m_SaveData.m_Scores[i] < new_score)
				{
					return i;
				}
			}
			
			//! No high score
			return -1;
		}
		
		/// <summary>
		/// Entries from table_pos to 8 shift down one place and the old last entry drops out.
		/// new_name needs at least three chars, and only those three are kept before the file is
		/// saved.
		/// </summary>
		public static void AddNewScore (int table_pos, char[] new_name, int new_score)
		{
			for (int i = 9; i > table_pos; i--)
			{
				_singleton_instance.m_SaveData.m_Scores[i] = _singleton_instance.m_SaveData.m_Scores[i - 1];
				_singleton_instance.m_SaveData.m_Names[i] = _singleton_instance.m_SaveData.m_Names[i - 1];
			}
			
			_singleton_instance.m_SaveData.m_Scores[table_pos] = new_score;
			_singleton_instance.m_SaveData.m_Names[table_pos] = new char[3] {new_name[0], new_name[1], new_name[2]};
			
			SaveData ();
		}

	}
}
