// Stand-in for UnityEngine.EventSystems and UnityEngine.Events: pointer handlers and UnityEvents with persistent calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call set up in the editor: it is serialized, so a copy calls the copy of its target.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool boolArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(object argument)
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (call.target == null) continue;
                var m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(x => x.Name == call.methodName && x.GetParameters().Length <= 1);
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { ps[0].ParameterType == typeof(bool) ? call.boolArgument : argument };
                try { m.Invoke(call.target, args); }
                catch (TargetInvocationException e) { Engine.Report(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var c in calls.ToList()) c();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var c in calls.ToList()) c(arg0);
        }
    }
}
