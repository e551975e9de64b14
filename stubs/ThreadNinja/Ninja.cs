// Stand-in for Thread Ninja (CielaSpike): runs a coroutine on a worker thread until it yields Ninja.JumpToUnity, then on the main thread.
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) => behaviour.StartCoroutine(Run(routine));

        static IEnumerator Run(IEnumerator routine)
        {
            var worker = Task.Run(() =>
            {
                while (routine.MoveNext())
                    if (routine.Current == Ninja.JumpToUnity) return true;
                return false;
            });
            // The main thread goes on for one frame, then waits for the worker, so a run is repeatable.
            yield return null;
            try { worker.Wait(); }
            catch (System.AggregateException e) { throw e.InnerException; }
            if (!worker.Result) yield break;
            while (routine.MoveNext()) yield return routine.Current;
        }
    }
}
