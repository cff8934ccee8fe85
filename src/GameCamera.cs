/*
 * Declares a component that has no fields or behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class GameCamera : MonoBehaviour {
	
}
