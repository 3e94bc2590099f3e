// Stand-in for NGUI's NGUITools helpers and UIViewport, with the members the game calls.
using UnityEngine;

public static class NGUITools
{
    // An instance of the prefab under the parent, keeping the prefab's name, at the parent's origin and layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            go.name = prefab.name;
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
            SetLayer(t.GetChild(i).gameObject, layer);
    }

    public static void SetActive(Component c, bool state)
    {
        if (c != null)
            c.gameObject.SetActive(state);
    }

    public static void RemoveComponent<T>(GameObject go) where T : Component
    {
        if (go == null)
            return;
        T comp = go.GetComponent<T>();
        if (comp != null)
            Object.Destroy(comp);
    }
}

public class UIViewport : MonoBehaviour
{
}
