/*
 * Keeps this object 2.2 units above its target every frame, and destroys it once the target is
 * gone.
 */
using System;
using UnityEngine;

[Serializable]
public class NameText : MonoBehaviour {
	public Transform _target_tran;

	public void Update()
	{
		if (_target_tran != null){
			transform.position = _target_tran.position + new Vector3(0, 2.2f, 0);
		}
		else {
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
