using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace PC
{
	/// <summary>
	/// Gives cutscene and photo-mode code access to the main camera's mover and depth of field.
	/// </summary>
	public interface ICameraController
	{
		void ToggleFreezeCameraMover(bool inIsFrozen);
		void ToggleEnabled(bool inIsIt);
		DepthOfField GetDOF();
		Transform GetTransform();
	}
}
