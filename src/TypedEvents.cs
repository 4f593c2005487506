/*
 * Serializable UnityEvent subclasses with one typed argument each, so Unity can serialize them and
 * show them in the inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class BoolEvent : UnityEvent<bool>
{
}

[Serializable]
public class StringEvent : UnityEvent<string>
{
}

[Serializable]
public class IntEvent : UnityEvent<int>
{
}

[Serializable]
public class FloatEvent : UnityEvent<float>
{
}
