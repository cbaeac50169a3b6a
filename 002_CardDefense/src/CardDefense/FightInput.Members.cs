namespace CardDefense
{
	public partial class FightInput
	{
		/// <summary>
		/// Fades the selection of the character back in (a hero scouting again after a skill).
		/// </summary>
		public void FadeSelection(Character pChr)
		{
			FadeSelection(pChr, true);
		}
	}
}
