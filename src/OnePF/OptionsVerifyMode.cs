/*
 * Three verification modes in the OnePF namespace, numbered implicitly from zero.
 */
namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING,
		VERIFY_SKIP,
		VERIFY_ONLY_KNOWN
	}
}
