/*
 * Enemy component that holds a display name and a destruction callback.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Stats))]
public class EnemyBase : AppBase {

	public string EnemyName;

	/// <summary>
	/// Starts as an empty delegate, so invoking it needs no null check.
	/// </summary>
	public Action OnDestroyed = () => {};

}
