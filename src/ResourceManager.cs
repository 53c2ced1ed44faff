using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum LoadResPriority
{
    RES_MAX,
}

public delegate void OnAsyncObjFinish(string path, UnityEngine.Object obj, object param1 = null, object param2 = null, object param3 = null);

public class ResourceManager : MonoSingleton<ResourceManager>
{
    class ResourceItem
    {
        public UnityEngine.Object m_Obj;
        public int m_RefCount;
    }

    // Loaded assets by path; each load counts one reference.
    private Dictionary<string, ResourceItem> m_AssetDic = new Dictionary<string, ResourceItem>();

    #region Load
    /// <summary>
    /// Returns the cached asset, or loads it through the engine; null when nothing is at the path
    /// </summary>
    public T LoadResource<T>(string path) where T : UnityEngine.Object
    {
        ResourceItem item = null;
        if (!m_AssetDic.TryGetValue(path, out item))
        {
            T obj = UnityEditor.AssetDatabase.LoadAssetAtPath<T>(path);
            if (obj == null)
                return null;
            item = new ResourceItem { m_Obj = obj };
            m_AssetDic.Add(path, item);
        }
        item.m_RefCount++;
        return item.m_Obj as T;
    }

    /// <summary>
    /// Loads the asset on a later frame, through the same cache, and hands it to dealFinish
    /// </summary>
    public void AsyncLoadResource(string path, OnAsyncObjFinish dealFinish, LoadResPriority priority)
    {
        StartCoroutine(AsyncLoadCor(path, dealFinish));
    }
    IEnumerator AsyncLoadCor(string path, OnAsyncObjFinish dealFinish)
    {
        yield return null;
        dealFinish(path, LoadResource<UnityEngine.Object>(path));
    }
    #endregion

    #region Release
    /// <summary>
    /// Drops one reference; with destroyObj the asset leaves the cache once no reference is left
    /// </summary>
    public void ReleaseResource(string path, bool destroyObj)
    {
        ResourceItem item = null;
        if (!m_AssetDic.TryGetValue(path, out item))
            return;
        if (item.m_RefCount > 0)
            item.m_RefCount--;
        if (item.m_RefCount == 0 && destroyObj)
            m_AssetDic.Remove(path);
    }
    public void ReleaseResource(UnityEngine.Object obj, bool destroyObj)
    {
        foreach (KeyValuePair<string, ResourceItem> pair in m_AssetDic)
        {
            if (pair.Value.m_Obj == obj)
            {
                ReleaseResource(pair.Key, destroyObj);
                return;
            }
        }
    }
    #endregion
}
