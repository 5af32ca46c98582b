/*
 * Lists the option groups, with None first as the default value.
 */
namespace solroVo.WebDevHelper.UserInterface
{
	internal enum OptionsGroup
	{
		None,
		PageTools,
		ScriptTools,
		HttpTools,
		AspNetTools
	}
}
