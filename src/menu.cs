using System;
using UnityEngine;

[Serializable]
public class menu : MonoBehaviour
{
	public virtual void OnGUI()
	{
		checked
		{
			// Panel is 200 wide and centred horizontally; on an 800 wide screen it starts at x
			// 300.
			GUI.Box(new Rect((float)(Screen.width / 2 - 100), (float)(Screen.height / 2 - 100), (float)200, (float)400), "Grand Theft: Arena");
			GUI.Label(new Rect((float)(Screen.width - 100), (float)(Screen.height - 40), (float)100, (float)20), "solroLor");
			if (GUI.Button(new Rect((float)(Screen.width / 2 - 80), (float)(Screen.height / 2 - 50), (float)160, (float)20), "Start Game"))
			{
				// Scene index 1 must be the arena in the build settings.
				Application.LoadLevel(1);
			}
		}
	}

	public virtual void Main()
	{
	}
}
