/*
 * Windows message codes, as int, for mouse moves and mouse leaving.
 */
namespace SimpleCoversheet.Controls
{
	internal enum Msg : int
	{
		WM_MOUSEMOVE = 0x0200,
		WM_MOUSELEAVE = 0x2A3,
		WM_NCMOUSELEAVE = 0x2A2
	}
}
