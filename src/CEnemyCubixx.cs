/*
 * Declares four enums for cube faces, rotation phases, slide directions and movement directions,
 * shared across the namespace.
 */
#region Using Statements

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

#endregion

namespace Cubixx_Mobile
{
	public enum e_Face
	{
		e_FFront,
		e_FLeft,
		e_FBack,
		e_FRight,
		e_FBottom,
		e_FTop,
		e_FNone
	}

	public enum e_Rot_Phase
	{
		e_RP_Up,
		e_RP_Right,
		e_RP_Down,
		e_RP_Left
	}
	
	public enum e_Slide_Dir
	{
		e_SD_Up,
		e_SD_Down,
		e_SD_Left,
		e_SD_Right,
		e_SD_UpEnd,
		e_SD_DownEnd,
		e_SD_LeftEnd,
		e_SD_RightEnd,
		e_SD_None
	}

	/// <summary>
	/// CMenuCubixx casts these values to int to index m_Directions, so their order must match that
	/// array.
	/// </summary>
	public enum e_direction
	{
		e_DLeft,
		e_DRight,
		e_DUp,
		e_DDown,
		e_DStationary
	}
}
