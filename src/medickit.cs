/*
 * Empty component: its Update and Main do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class medickit : MonoBehaviour
{
	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
