/*
 * Keeps the list of live fight characters and spawns them from prefabs. Load must run before
 * Create, because Create reads the prefab fields it fills. Create instantiates through the Fight
 * singleton, adds the character to this list and to Fight, and hooks beginDestroy so the character
 * drops out of this list once its destruction begins.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

namespace CardDefense
{
	[System.Serializable]
	public class Characters : List<Character>
	{
		public GameObject soldierPrefab = null;
		public GameObject enemyPrefab = null;
		public GameObject heroPrefab = null;
		public GameObject hudPrefab = null;

		public void Load()
		{
			soldierPrefab = Resources.Load<GameObject>("chrSoldier");
			enemyPrefab = Resources.Load<GameObject>("chrEnemy");
			heroPrefab = Resources.Load<GameObject>("chrHero");
			hudPrefab = Resources.Load<GameObject>("ui_blood");
		}

		void OnDestroy()
		{
			Debug.Log(this + " OnDestroy");
		}

		/// <summary>
		/// T is matched by exact type, so a subclass of Soldier, Monster or Hero takes the error
		/// branch and returns null instead of spawning.
		/// </summary>
		public T Create<T>(Vector3 v3Pos) where T : Character
		{
			// create object
			System.Type type = typeof(T);
			GameObject prefab;
			if ( typeof(Soldier) == type )
			{		
				prefab = soldierPrefab;
			}
			else if ( typeof(Monster) == type )
			{
				prefab = enemyPrefab;
			}
			else if ( typeof(Hero) == type )
			{
				prefab = heroPrefab;
			}
			else
			{
				Debug.LogError("Invalid type " + typeof(T));
				return (T)null;
			}

			T chrTemp = MonoSingleton<Fight>.Instance.CreateSceneObject<T>(prefab, v3Pos);
			// This subscription lets the character remove itself from this list through
			// OnChrDestroy, with no other bookkeeping needed.
			chrTemp.beginDestroy += OnChrDestroy;

			// register event
			if ( !DropManager.IsNull() )
				chrTemp.beginDestroy += MonoSingleton<DropManager>.Instance.OnChrDestroy;
			Add(chrTemp);
			Fight.AddCharacter(chrTemp);

			return chrTemp;
		}

		void OnChrDestroy(Character pChr)
		{
			pChr.beginDestroy -= OnChrDestroy;
			Remove(pChr);
		}

		/// <summary>
		/// Each character loses its DropManager handler before its game object is destroyed, so
		/// drop handling is skipped; the list's own OnChrDestroy handler stays attached.
		/// </summary>
		public void ClearAndDestroy()
		{
			for(int i = 0; i < Count; i++)
			{
				Character chr = this[i];
				// unregister event
				if ( !DropManager.IsNull() )
					chr.beginDestroy -= MonoSingleton<DropManager>.Instance.OnChrDestroy;

				// destroy
				Object.Destroy(chr.gameObject);
			}
		}
	}

}
