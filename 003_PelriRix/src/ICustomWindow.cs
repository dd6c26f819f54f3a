/*
 * Lets a window receive a boolean don't-show-again flag.
 */
namespace PelriRix
{
	public interface ICustomWindow
	{
		void SetIsDontShowAgain(bool isDontShowAgain);
	}
}
