/*
 * Base for debug menu tabs: Draw puts a Title label and then the subclass's DrawWindow content
 * inside a 640-pixel-wide vertical group.
 */
namespace LanbeTia.Unity.Mmaf.Debugging
{
	using UnityEngine;

	public abstract class DebugWindow
	{
		#region PUBLIC_MEMBER_PROPERTIES

		public abstract string Title
		{
			get;
		}

		#endregion
		#region PUBLIC_MEMBER_FUNCTIONS

		public void Draw()
		{
			GUILayout.BeginVertical(GUILayout.Width(640));
			GUILayout.Label(Title);
			DrawWindow();
			GUILayout.EndVertical();
		}

		#endregion
		#region PROTECTED_MEMBER_FUNCTIONS

		protected abstract void DrawWindow();

		#endregion
	}
}
