using System;
using UnityEngine;

/// <summary>
/// Plain data for one simulated bullet, not a component.
/// </summary>
[Serializable]
public class Projectile
{
	public Projectile()
	{
		p_position = Vector3.zero;
		p_velocity = Vector3.zero;
		p_life = 0f;
		p_s_life = 0f;
		p_energy = 0f;
		p_ismine = false;
	}

	/// <summary>
	/// ismine fills p_ismine, which marks bullets fired by the local player; only those deal
	/// damage and award kills.
	/// </summary>
	public Projectile(Vector3 pos, Vector3 vel, float life, float slife, float ener, GameObject par, bool ismine)
	{
		p_position = pos;
		p_velocity = vel;
		p_life = life;
		p_s_life = slife;
		p_energy = ener;
		p_parent = par;
		p_ismine = ismine;
	}

	public Vector3 p_position;

	public Vector3 p_velocity;

	/// <summary>
	/// Seconds left to live; the manager decreases it each physics step.
	/// </summary>
	public float p_life;

	public float p_s_life;

	public float p_energy;

	public GameObject p_parent;

	public bool p_ismine;

	public virtual void Main()
	{
	}
}
