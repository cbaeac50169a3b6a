/*
 * Three search strategy options in the OnePF namespace, numbered from zero.
 */
namespace OnePF
{
	public enum SearchStrategy
	{
		INSTALLER,
		BEST_FIT,
		INSTALLER_THEN_BEST_FIT
	}
}
