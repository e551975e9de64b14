using System;
using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
    /// <summary>
    /// Waits the given seconds of scaled time, then calls the action.
    /// </summary>
    public static IEnumerator WaitForSeconds(Action _action, float _seconds)
    {
        yield return new WaitForSeconds(_seconds);
        _action();
    }
}
