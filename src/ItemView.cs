/*
 * Base for list items wrapped around an existing Transform. Subclasses set transform, call
 * FillNameData to index descendants by name, and then fetch components through FindTransform and
 * its helpers. The positioning and activation methods act on that transform directly, so it must
 * be set before they are called.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemView{
    public Transform transform;
    protected Dictionary<string, Transform> m_name2transform = new Dictionary<string, Transform>();

    /// <summary>
    /// Depth-first; a child is indexed before its own children, so on duplicate names the first one
    /// reached wins and the root is skipped.
    /// </summary>
    protected void FillNameData(Transform rootTransform)
    {
        for (int i = 0; i < rootTransform.childCount; i++)
        {
            Transform childTransform = rootTransform.GetChild(i);
            string name = childTransform.name;
            if (!m_name2transform.ContainsKey(name))
            {
                m_name2transform.Add(name, childTransform);
            }

            FillNameData(childTransform);
        }
    }

    /// <summary>
    /// A name never indexed logs an error and returns null.
    /// </summary>
    protected Transform FindTransform(string transformName)
    {
        if (m_name2transform.ContainsKey(transformName))
        {
            return m_name2transform[transformName];
        }

        OutLog.Error(this, "cannot find " + transformName);
        return null;
    }

    /// <summary>
    /// 查找组件
    /// </summary>
    /// <typeparam name="V"></typeparam>
    /// <param name="name">路径</param>
    /// <returns></returns>
    protected V FindComponent<V>(string name) where V : UnityEngine.Component
    {
        Transform transform = this.FindTransform(name);
        if (transform == null)
        {
            return null;
        }

        return transform.GetComponent<V>();
    }

    protected V FindComponentInChildren<V>(string name) where V : UnityEngine.Component
    {
        Transform transform = this.FindTransform(name);
        if (transform == null)
        {
            return null;
        }

        V[] listV = transform.GetComponentsInChildren<V>(true);
        if (listV.Length == 0)
        {
            return null;
        }
        return listV[0];
    }

    public void SetLocalPos(float x, float y)
    {
        // Keeps the current z so only the plane position changes; SetPos does the same in world
        // space.
        transform.localPosition = new UnityEngine.Vector3(x, y, transform.localPosition.z);
    }
    public void SetPos(float x, float y)
    {
        transform.position = new UnityEngine.Vector3(x, y, transform.position.z);
    }

    public void SetActive(bool active)
    {
        this.transform.gameObject.SetActive(active);
    }
}
