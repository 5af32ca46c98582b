/*
 * Names four token kinds: format, control, metadata and content tokens.
 */
namespace solroVo.WebDevHelper.UserInterface.ServerTools
{
	internal enum TokenType
	{
		FormatToken,
		ControlToken,
		MetadataToken,
		ContentToken
	}
}
