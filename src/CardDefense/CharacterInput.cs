/*
 * Relays UI press and drag events on a character's input object to FightInput, passing the
 * Character found on the parent transform in Start.
 */
using UnityEngine;

namespace CardDefense
{
	public class CharacterInput : MonoBehaviour
	{
		private Character mCharacter;
		private FightInput fightInput;
		public Character character
		{
			get { return mCharacter; }
		}

		private void Start()
		{
			this.mCharacter = transform.parent.GetComponent<Character>();
			fightInput = FightInput.Instance;
		}

		private void OnPress(bool isPressed)
		{
		}

		private void OnDoubleClick()
		{
			if (!fightInput.doubleClick) return;

			// Only a non-enemy whose exact type is Hero, not a subclass, casts skill1 on double
			// click.
			if (mCharacter.chrType == Character.ChrType.Enemy || mCharacter.GetType() != typeof(Hero))
			{
				return;
			}

			this.fightInput.OnPressSkill(true, mCharacter.skill1);
		}

		private void OnDragStart()
		{
			fightInput.OnDragStart(this.mCharacter);
		}

		private void OnDragOver(GameObject pDragged)
		{
			fightInput.OnDragOverChr(this.mCharacter);
		}

		private void OnDragOut(GameObject pDragged)
		{
			fightInput.OnDragOutChr(this.mCharacter);
		}

		private void OnDragEnd()
		{
			fightInput.OnDragEnd(this.mCharacter);
		}
	}
}
