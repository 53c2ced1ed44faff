/*
 * Each subclass T gets a static Instance holding the object whose Awake ran last.
 */
using UnityEngine;
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T m_Instance;

    public static T Instance
    {
        get { return m_Instance; }
    }
    protected virtual void Awake()
    {
        m_Instance = (T)this;
    }
}
