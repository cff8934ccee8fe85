/*
 * Six animation states, stored as integers zero through five.
 */
using System;
using UnityEngine;

[Serializable]
public enum _anim
{
	nuff = 0,
	idle = 1,
	run = 2,
	run_back = 3,
	jump = 4,
	stop = 5,
}
