// Stands in for the Unity engine: UnityEvents, which keep their listeners and call them in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

[Serializable]
public class UnityEventBase
{
    protected List<Delegate> calls = new List<Delegate>();
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => calls.Add(call);
    public void Invoke() => calls.ToList().ForEach(c => ((UnityAction)c)());
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => calls.Add(call);
    public void Invoke(T0 arg0) => calls.ToList().ForEach(c => ((UnityAction<T0>)c)(arg0));
}
