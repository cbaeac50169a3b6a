namespace CardDefense
{
	/// <summary>
	/// State of a triggered character animation: Waiting until the animator enters it, Playing
	/// while it runs, Null when none is pending.
	/// </summary>
	public enum CharacterAnimState
	{
		Null,
		Waiting,
		Playing,
	}
}
