using CardDefense;

namespace Data
{
	/// <summary>
	/// Attack animation states as the hero code names them.
	/// </summary>
	public static class StateAttack
	{
		public const CharacterAnimState None = CharacterAnimState.Null;
	}
}
