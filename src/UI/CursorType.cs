/*
 * Cursor appearances: normal, busy, precision and help.
 */
namespace Ralvero.Common.UI
{
	public enum CursorType
	{
		Normal,
		Busy,
		Precision,
		Help
	}
}
