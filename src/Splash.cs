/*
 * Draws a start screen with a splash image, a clickable area that opens a web page, and a PLAY
 * button that loads the next scene by build index.
 */
using System;
using UnityEngine;

[Serializable]
public class Splash : MonoBehaviour
{
    public Texture2D splashImage;

    public virtual void OnGUI()
    {
        if (GUI.Button(new Rect(154, 135, 492, 330), string.Empty))
            Application.OpenURL("http://www.games-portal.example");
        GUI.Label(new Rect(81, 60, 638, 480), this.splashImage);
        if (GUI.Button(new Rect(350, 500, 100, 30), "PLAY"))
            Application.LoadLevel(Application.loadedLevel + 1);
    }

    public virtual void Main()
    {
    }
}
