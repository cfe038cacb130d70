/*
 * Holds the game's user-facing text for the device language in a single array inside a static
 * singleton, indexed by the e_GameStrings values. Setup picks one of five built-in tables by
 * matching the start of the system language code and falls back to English. It must run before
 * GET_STRING, which otherwise finds no array. GetLang applies the same prefix checks to report the
 * language as an enum value.
 */
using System;
using Sce.PlayStation.Core.Environment;

namespace Cubixx_Mobile
{
	//this class provides all the strings in all the languages as an array of strings.
	public sealed class CStringLookup
	{
		static readonly CStringLookup m_StringLookup = new CStringLookup();
		/// <summary>
		/// The constructor is private so only the static instance exists; its array stays unset
		/// until Setup runs.
		/// </summary>
		CStringLookup ()
		{
		}
		/// <summary>
		/// This order is not used to index any table in this class, because Setup selects by
		/// language code directly.
		/// </summary>
		public enum e_Langs
		{
			e_Eng, e_Fre, e_Spa, e_Ger, e_Ita,
		};

		/// <summary>
		/// Each value is an index into the table, so every table must list its strings in this
		/// order. Inserting a value means adding a string at the same position in all five tables.
		/// </summary>
		public enum e_GameStrings 
		{
			e_GS_StartGame,
			e_GS_HowToPlay,								
			e_GS_HighScores,	
			e_GS_Line,
			e_GS_Area,
			e_GS_GameOver,
			e_GS_MissionComplete,
			e_GS_Stage,
			e_GS_Target,				
			e_GS_NoSaveDataFound,
			e_GS_SaveErrorRetry,		
			e_GS_MemoryStickFull,
			e_GS_NoMemoryStick,
			e_GS_SaveIconTitle,
			e_GS_SaveIconText1,
			e_GS_SaveIconText2,			
			e_GS_HS_Title,
			e_GS_HS_Back,
			e_GS_Paused,
			e_GS_TutString1a,
			e_GS_TutString1b,
			e_GS_TutString2,
			e_GS_TutString3,
			e_GS_TutString4,
			e_GS_TutString5,
			e_GS_TutString6,
			e_GS_TutMove,
			e_GS_TutOr,
			e_GS_TutAnStick,
			e_GS_CutLine,
			e_GS_OptionsTitle,
			e_GS_OptionsSFX,
			e_GS_OptionsMusic,
			e_GS_OptionBack,
		// add new items before this line
		e_GS_StringCount, 
		}


		/// <summary>
		/// Each Setup call replaces the whole array.
		/// </summary>
		private string[] m_StringArray;
	
		
		/// <summary>
		/// There is no range or null check: an id of e_GS_StringCount or higher throws, and so does
		/// a call before Setup.
		/// </summary>
		public static string GET_STRING(e_GameStrings str_id)
		{
			return m_StringLookup.m_StringArray[(int)str_id];
		}


		public static e_Langs GetLang()
		{
			// A match needs the full code with region at the very start, so for example fr-CA does
			// not match fr-FR and gets English.
			if (SystemParameters.Language.IndexOf("fr-FR")==0)
			{
				return e_Langs.e_Fre;
			}
			else if (SystemParameters.Language.IndexOf("es-ES")==0)
			{
				return e_Langs.e_Spa;
			}
			else if (SystemParameters.Language.IndexOf("de-DE")==0)
			{
				return e_Langs.e_Ger;
			}
			else if (SystemParameters.Language.IndexOf("it-IT")==0)
			{
				return e_Langs.e_Ita;
			}
			return e_Langs.e_Eng;
		}


		public static void Setup()
		{		
 			// These are the same prefix tests as in GetLang. The two chains have to stay in step,
 			// or the text and the reported language could disagree.
 			if (SystemParameters.Language.IndexOf("fr-FR")==0)
			{
				// The explicit size from e_GS_StringCount makes the compiler reject a table whose
				// entry count differs from the enum, which keeps every table aligned.
				m_StringLookup.m_StringArray = new string[(int)e_GameStrings.e_GS_StringCount] 
				{
					"JOUER",
					"COMMENT JOUER",
					"MEILLEURS SCORES",
					"LIGNE",
					"ZONE",
					"PARTIE TERMINÉE",
					"MISSION ACCOMPLIE",
					"NIVEAU",
					"CIBLE",
					"Fix these - are they used?",
					"Fix these - are they used?",
					"Fix these - are they used?",
					"Fix these - are they used?",
					"CUBIXX",
					"SAUVEGARDER",
					"MEILLEURS SCORES",
					"MEILLEURS SCORES",
					"$ RETOUR",
					"EN PAUSE",
					"DÉCOUPE LE POURCENTAGE INDIQUÉ DE LA SURFACE DU CUBE",
					"POUR RÉUSSIR LES NIVEAUX",
					"ÉVITE LES ENNEMIS ET TA PROPRE TRACE POUR SURVIVRE",
					"SI UN ENNEMI TOUCHE TA TRACE, TU MEURS",
					"TRACE DES LIGNES PLUS LONGUES POUR MARQUER PLUS DE POINTS",
					"TRACE DES LIGNES SUR PLUSIERS FACES DE CUBE",
					"POUR MARQUER DES COMBOS",
					"DÉPLACEMENT",
					"OU",
					"STICK ANALOGIQUE",
					"COUPER LA LIGNE",
					"OPTIONS",
					"EFFETS",
					"MUSIQUE",
					"$ RETOUR",
				};
			}
			else if (SystemParameters.Language.IndexOf("es-ES")==0)
			{
				// The combo hint fits in TutString5 here, so TutString6 is left empty, whereas the
				// French and German tables split it across both entries.
				m_StringLookup.m_StringArray = new string[(int)e_GameStrings.e_GS_StringCount] 
				{
					"INICIAR PARTIDA",
					"CÓMO JUGAR",
					"MÁXIMAS PUNTUACIONES",
					"LÍNEA",
					"ÁREA",
					"FIN DE LA PARTIDA",
					"MISIÓN CUMPLIDA",
					"FASE",
					"OBJETIVO",                   
					"Fix these - are they used?",
					"Fix these - are they used?",
					"Fix these - are they used?",
					"Fix these - are they used?", 
					"CUBIXX",
					"GUARDAR PARTIDA",
					"MÁXIMAS PUNTUACIONES",
					"MÁXIMAS PUNTUACIONES",                   
					"$ ATRÁS",
					"EN PAUSA",
					"CORTA EL PORCENTAJE INDICADO DE LA SUPERFICIE DEL CUBO",
					"PARA COMPLETAR LOS NIVELES",
					"EVITA A LOS ENEMIGOS Y TU PROPIO RASTRO PARA SOBREVIVIR",
					"MORIRÁS SI UN ENEMIGO CHOCA CON TU RASTRO.",
					"DIBUJA LÍNEAS MÁS LARGAS PARA HACER MÁS PUNTOS.",
					"DIBUJA LÍNEAS EN VARIAS CARAS DEL CUBO PARA HACER COMBINACIONES.",
					"",
					"MOVER",
					"O",
					"PAD ANALÓGICO",
					"CORTAR LÍNEA",
					"OPCIONES", 
					"EFECTOS",
					"MÚSICA",
					"$ ATRÁS",
				};
			}
			else if (SystemParameters.Language.IndexOf("de-DE")==0)
			{
				// Here the first and last tutorial hints each run across two entries.
				m_StringLookup.m_StringArray = new string[(int)e_GameStrings.e_GS_StringCount] 
				{
					"SPIEL STARTEN",
					"SO GEHT'S",
					"HÖCHSTPUNKTZAHLEN",
					"LINIE",
					"BEREICH",
					"GAME OVER",
					"MISSION ABGESCHLOSSEN",
					"STUFE",
					"ZIEL",
					"Fix these - are they used?",
					"Fix these - are they used?",
					"Fix these - are they used?",
					"Fix these - are they used?",					
					"CUBIXX",
					"SPIEL SPEICHERN",
					"HÖCHSTPUNKTZAHLEN",
					"HÖCHSTPUNKTZAHLEN",                   
					"$ ZURÜCK",
					"ANGEHALTEN",
					"SCHNEIDE DEN ANGEGEBENEN PROZENTSATZ VON DER WÜRFELFLÄCHE AB,",
					"UM LEVEL ABZUSCHLIEßEN",
					"GEHE FEINDEN UND DEINER SPUR AUS DEM WEG, UM ZU ÜBERLEBEN",
					"DU WIRST STERBEN, WENN EIN FEIND AUF DEINE SPUR STÖßT",
					"ZIEHE LÄNGERE LINIEN, UM MEHR PUNKTE ZU MACHEN",
					"ZIELE LINIEN ÜBER ZAHLREICHE WÜRFELFLÄCHEN,",
					"UM PUNKTE FÜR KOMBOS ZU MACHEN",
					"BEWEGE",
					"ODER",
					"ANALOG-PAD",
					"LINIE SCHNEIDEN",
					"OPTIONEN",
					"SFX",
					"MUSIK",
					"$ ZURÜCK",
				};
			}
			else if (SystemParameters.Language.IndexOf("it-IT")==0)
			{
				// Unlike the French, Spanish and German tables, this one fills the four save-data
				// message slots with real text, as English does.
				m_StringLookup.m_StringArray = new string[(int)e_GameStrings.e_GS_StringCount]
				{
					"INIZIA IL GIOCO",
					"COME GIOCARE",
					"RECORD",
					"LINEA",
					"AREA",
					"GAME OVER",
					"MISSIONE COMPLETATA",
					"LIVELLO",
					"OBIETTIVO",
					"Dati di salvataggio non trovati. Sono richiesti 256 KB di spazio libero per salvare i record. Creare i dati di salvataggio?",
					"Impossibile accedere al Memory Stick™. Vuoi riprovare?",
					"Memory Stick™ pieno. Sono richiesti 256 KB di spazio libero per salvare i record. Vuoi eliminare qualche file?",
					"Il Memory Stick™ non è inserito. Vuoi riprovare?",
					"CUBIXX",
					"SALVA PARTITA",
					"RECORD",
					"RECORD",
					"$ INDIETRO",
					"PAUSA",
					"TAGLIA LA PERCENTUALE DI SUPERFICIE DEL CUBO INDICATA",
					"PER COMPLETARE I LIVELLI",
					"EVITA I NEMICI E LA TUA SCIA PER SOPRAVVIVERE",
					"MORIRAI SE UN NEMICO COLPISCE LA TUA SCIA",
					"DISEGNA LINEE PIÙ LUNGHE PER REALIZZARE PIÙ PUNTI",
					"DISEGNA LINEE SU PIÙ FACCE DEL CUBO PER REALIZZARE DELLE COMBO",
					"",
					"MUOVI",
					"O",
					"PAD ANALOGICO",
					"TAGLIA LINEA",
					"OPZIONI", 
					"EFFETTI",
					"MUSICA",
					"$ INDIETRO",
				};
			}
			else // default to English
			{
				// Any language not matched above lands here, including other regions of the same
				// four languages.
				m_StringLookup.m_StringArray = new string[(int)e_GameStrings.e_GS_StringCount] 
				{
					"START GAME",
					"HOW TO PLAY",
					"HIGH SCORES",
					"LINE",
					"AREA",
					"GAME OVER",
					"MISSION COMPLETE",
					"STAGE",
					"TARGET",
					"Save data not found.  256KB free space is required to save high scores.  Create save data?",
					"Memory Stick™ access failed.  Do you want to try again?",
					"Memory Stick™ full.  256KB free space is required to save high scores.  Do you want to delete some files?",
					"The Memory Stick™ is not inserted.  Do you want to try again?",
					"CUBIXX",
					"SAVE GAME",
					"HIGH SCORES",                                  
					"HIGH SCORES",                                    
					"$ BACK",
					"PAUSED",
					"CUT AWAY THE INDICATED PERCENTAGE OF CUBE SURFACE",
					"TO COMPLETE LEVELS",
					"AVOID ENEMIES AND YOUR OWN TRAIL TO SURVIVE",
					"YOU WILL DIE IF AN ENEMY HITS YOUR TRAIL",
					"DRAW LONGER LINES TO SCORE BIGGER POINTS",
					"DRAW LINES ACROSS MULTIPLE CUBE FACES TO SCORE COMBOS",
					"",
					"MOVE",
					"OR",
					"ANALOG STICK",
					"CUT LINE",
					"OPTIONS",
					"SFX",
					"MUSIC",
					"$ BACK",
				};
			}
		}


	};
}
