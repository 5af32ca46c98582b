/*
 * Declares the two modes a BHO console can be in: List and Text.
 */
namespace solroVo.WebDevHelper.UserInterface
{
	public enum BHOConsoleMode
	{
		List,
		
		Text
	}
}
