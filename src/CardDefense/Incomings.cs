/*
 * Loads a stage's monster spawn schedule from a CSV text resource, spawns each monster through the
 * Fight singleton once the elapsed time reaches its entry, and moves wave and boss marks along a
 * track widget. Init parses the file and builds marks, Reset puts states back for a given number
 * of passed waves, and Update, called by Fight, emits due monsters and repositions marks. A wave
 * mark hides when its monster begins to be destroyed, which feeds passedWave.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;

namespace CardDefense
{
	public class Incoming
	{
		public enum State
		{
			Waiting,
			OnScene,
			Out
		}

		public float fTime;
		public int iRow;
		public int iChr;
		public byte flag;
		public State state;

		/// <summary>
		/// Bits of flag; an entry may combine them, e.g. a flag of 3 marks both a wave and a
		/// treasure.
		/// </summary>
		public static readonly byte waveFlag = 1; // flag bit means wave
		public static readonly byte treasureFlag = 2; // flag bit means treasure flag
		public static readonly byte superBossTreasureFlag = 4; // flag bit means was superboss 

		public override string ToString()
		{
			return string.Format("{0} {1} {2}", state, fTime, iRow);
		}
	}

	public class Incomings : List<Incoming>
	{
		#region resource
		/// <summary>
		/// Links a wave entry to its track mark and to the monster spawned for it, which stays null
		/// until spawn and after its destruction.
		/// </summary>
		private class Wave
		{
			public Incoming incoming;
			public GameObject go;
			public Character chr;
		}

		/// <summary>
		/// Seconds subtracted from the timeline after a skip, so a resumed wave spawns this long
		/// after play resumes.
		/// </summary>
		private const int prepareTime = 5;
		private float lastTime = 0f;
		private float lastWaveTime = 0f;
		private bool lastWaveFired = false;

		private List<Wave> waves = new List<Wave>();

		private UIWidget uiIncoming = null;
		
		private GameObject flagMarkPrefab = null;
		private GameObject bossMarkPrefab = null;
		
		public void Init(string strName)
		{
			TextAsset textAsset = Resources.Load<TextAsset>("Incomings/" + strName);
			if ( textAsset == null ) {
				Debug.LogError("Miss incoming '" + strName + "'");
				return;
			}

			string strCSV = textAsset.text;
			this.Clear();
			for (int i = 0; i < waves.Count; i++) {
				if ( waves[i].go != null )
					GameObject.Destroy(waves[i].go);
			}
			waves.Clear();
			lastTime = 0f;
			lastWaveTime = 0f;
			// Each row is time, row, monster id and an optional flag byte; parsing stops at the
			// first blank row, and a bad flag is logged and left at 0.
			string[] strRows = strCSV.Split("\n"[0]);
			for (int i = 0; i < strRows.Length; ++i) {
				string strRow = strRows[i].Trim();
				if (strRow.Length == 0)
					break;
				string[] strCols = strRow.Split(","[0]);
				Incoming inc = new Incoming{
					fTime = float.Parse(strCols[0], System.Globalization.CultureInfo.InvariantCulture), 
					iRow = int.Parse(strCols[1]),
					iChr = int.Parse(strCols[2]),
				};
				if ( strCols.Length > 3 && strCols[3].Length > 0 ) {
					try {
						inc.flag = byte.Parse(strCols[3]); 
					} catch (System.Exception e) {
						Debug.LogException(e);
					}
				}
				base.Add(inc);

				if ( lastTime < inc.fTime )
					lastTime = inc.fTime;

				// wave: create wave info
				if ( (inc.flag & Incoming.waveFlag) != 0 ) {
					waves.Add(new Wave{incoming = inc});
					if ( lastWaveTime < inc.fTime )
						lastWaveTime = inc.fTime;
				}
			} // for

			// on final boss, they shouldn't go together
			lastWaveTime -= 2f;

			// While load incomings with play mode, create/init data
			if (!Application.isPlaying)
				return;
			
			if ( !Fight.IsNull() ) {
				Transform schedule = Utils.FindChildR(MonoSingleton<Fight>.Instance.transform, "ui_schedule_flag");
				uiIncoming = schedule.Find("Track").GetComponent<UIWidget>();

				flagMarkPrefab = schedule.Find("ui_flag_mark").gameObject;
				bossMarkPrefab = schedule.Find("ui_boss_mark").gameObject;
				flagMarkPrefab.SetActive(false);
				bossMarkPrefab.SetActive(false);

				for (int i = 0; i < waves.Count; i++) {
					Wave wave = waves[i];
					GameObject goWave;

					// The last wave in file order gets the boss mark, all earlier ones the flag
					// mark.
					if ( i == waves.Count - 1 ) 
						goWave = (GameObject)GameObject.Instantiate(bossMarkPrefab);
					else 
						goWave = (GameObject)GameObject.Instantiate(flagMarkPrefab);

					// default attrs: scale 1, position 0, rotation 0
					Utils.AddChild(uiIncoming.gameObject, goWave);

					wave.go = goWave;
				}
			}
		}

		public void Load(int iStage)
		{
			// preload monsters
			for (int i = 0; i < Count; i++ ) {
				Incoming inc = this[i];
				MonsterTable.Item data = DataTable<MonsterTable, MonsterTable.Item>.Instance.GetData(inc.iChr);
				if ( data != null )
					data.Load(iStage);
			}
		}

		public void Reset(int iPassedWave)
		{
			float time = 0f;
			// Entries before the resumed wave's time become OnScene and are never spawned, while
			// the wave entry itself and later ones wait; with -1 the time stays 0 and every entry
			// waits.
			if ( iPassedWave >= 0 )
				time = waves[iPassedWave].incoming.fTime;

			// let previous state to OnScene
			ForEach(inc=>inc.state = (inc.fTime < time) 
				? Incoming.State.OnScene : Incoming.State.Waiting);

			// hide previous mark off by OnChrBeginDestroy
			for (int i = 0; i < waves.Count; i++) {
				Wave wave = waves[i];
				// Marks of waves before iPassedWave are hidden; the resumed wave and later ones
				// show again.
				if ( i < iPassedWave )
					wave.go.SetActive(false);
				else
					wave.go.SetActive(true);
				wave.chr = null;
			}

			UpdateMarks(time);
			skippedTime = time;
			lastWaveFired = false;
		}

		private float skippedTime = 0f;
		public int lifeCount = 0;
		/// <summary>
		/// Returns index of passed waves
		/// </summary>
		/// <value>The index of the passed wave.</value>
		public int passedWave
		{
			get {
				int index = -1;
				for (int i = 0; i < waves.Count; i++) {
					Wave wave = waves[i]; 
					// A wave counts as passed when its mark is hidden or its monster is still
					// alive, and the highest such index is returned, or -1.
					if ( !wave.go.activeSelf || wave.chr != null )
						index = i;
				}
				return index;
			}
		}

		public void Update(float fElapsed)
		{ // called by Fight
			// add skippedTime for paused casting
			float fTime = fElapsed + skippedTime;
			// After Reset(1) with wave 1 at 40 s, skippedTime is 40, so at elapsed 5 the timeline
			// reads 40 and that wave spawns five seconds into play.
			if ( skippedTime > 0f )
				fTime -= prepareTime;

			// emit incomings
			int lifes = 0;
			for (int i = 0; i < Count; i++) {
				Incoming inc = this[i];

				if ( inc.state != Incoming.State.Waiting )
					continue;

				// Counts entries still waiting at the start of this pass, including those spawned
				// during it.
				lifes++;

				if ( inc.fTime <= fTime ) {
					Monster chr = MonoSingleton<Fight>.Instance.CreateMonster(inc);

					// create
					inc.state = Incoming.State.OnScene;
					chr.beginDestroy += OnChrBeginDestroy;

					// find Wave
					for (int j = 0; j<waves.Count;j++) {
						Wave wave = waves[j];
						if (wave.incoming == inc)
							wave.chr = chr;
					}
				}
			}

			// update marks
			UpdateMarks(fTime);

			// final wave
			if ( !lastWaveFired && lastWaveTime <= fTime ) {
				lastWaveFired = true;

				// play sound
				Audio.PlayOneShot(MonoSingleton<Fight>.Instance.acIncomingBoss);

				// create sfx
				Singleton<SfxManager>.Instance.CreateSfx(
					Singleton<SfxManager>.Instance.uiSgFinalWavePrefab,
					Fight.panelFront);
			}

			lifeCount = lifes;
		}

		void OnChrBeginDestroy(Character pChr)
		{
			// find Incoming matched with pChr
			for (int i = 0; i < waves.Count; i++) {
				Wave wave = waves[i];
				if ( wave.chr == pChr ) {
					wave.go.SetActive(false);
					wave.chr = null;
				}
			}
		}

		void UpdateMarks(float fElapsed)
		{
			// update position
			Vector3[] corners = uiIncoming.localCorners;
			// p0 and p1 are midpoints of the track's opposite edges taken from corner pairs 0-1
			// and 2-3.
			Vector3 p0 = Vector3.Lerp(corners[0], corners[1], 0.5f);
			Vector3 p1 = Vector3.Lerp(corners[2], corners[3], 0.5f);

			for (int i = 0; i < waves.Count; i++)
			{
				Wave wave = waves[i];

				if (wave.go == null)
					continue;

				float percent;
				if (lastTime <= 0f)
					percent = 1f;
				else {
					// The fraction is the wave's remaining time over the last entry time: with
					// lastTime 100, wave at 60 and elapsed 20 the mark sits at 0.4 from p0 to p1;
					// past waves clamp to 0.
					percent = (wave.incoming.fTime - fElapsed) / (float)(lastTime);
					percent = Mathf.Clamp01(percent);
				}
				wave.go.transform.localPosition = Vector3.Lerp(p0, p1, percent);
			}
		} // UpdateMark

		#endregion

		#region utils

		public void Sort()
		{
			// Orders entries by spawn time, ascending.
			Sort((p1, p2)=>p1.fTime.CompareTo(p2.fTime));
		}

		public Incoming Add()
		{
			Incoming incoming = new Incoming();
			Add(incoming);
			return incoming;
		}

		#endregion
	}
}
