/*
 * Instantiates prefabs under a parent with a reset local transform and the parent's layer, keeping
 * the prefab's name on the copy. The constructors do the same work as the static helpers and keep
 * the result in NewGameObject.
 */
using UnityEngine;

namespace PelbeLor.Library
{
    public class InstantiationHelper
    {
        GameObject m_gameObject;
        public InstantiationHelper(GameObject prefab)
        {
            m_gameObject = Instantiate(prefab);
        }
        public InstantiationHelper(GameObject prefab, Transform parent)
        {
            m_gameObject = SetParent(Instantiate(prefab), parent);
        }

        public static GameObject Instantiate(GameObject prefab)
        {
            var go = GameObject.Instantiate(prefab);
            // Copying the prefab name drops the "(Clone)" suffix Unity appends, so lookups by name
            // find the copy.
            go.name = prefab.name;
            return go;
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent, bool applyChildrenLayer = false)
        {
            return SetParent(Instantiate(prefab), parent, applyChildrenLayer);
        }
        public static T Instantiate<T>(GameObject prefab, Transform parent, bool applyChildrenLayer = false)
        {
            // GetComponent<T> searches the root object only, not its children.
            return SetParent(Instantiate(prefab), parent, applyChildrenLayer).GetComponent<T>();
        }

        public static GameObject SetParent(GameObject go, Transform parent, bool applyChildrenLayer = false)
        {
            // After parenting, scale is set to one and position and rotation to zero, so the copy
            // sits exactly at the parent's origin.
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;

            // Without applyChildrenLayer only the root takes the parent's layer, and children keep
            // the prefab's layers.
            if (applyChildrenLayer )
                SetLayerRecursively(go, parent.gameObject.layer);
            else
                go.layer = parent.gameObject.layer;

            return go;
        }

        public static void SetLayerRecursively(GameObject go, int newLayer)
        {
            if (null == go)
                return;

            go.layer = newLayer;

            foreach (Transform tr in go.transform)
            {
                if (null == tr)
                    continue;

                SetLayerRecursively(tr.gameObject, newLayer);
            }
        }

        public GameObject NewGameObject { get { return m_gameObject; } }
        GameObject instantiate(GameObject prefab)
        {
            var go = GameObject.Instantiate(prefab);
            go.name = prefab.name;
            return go;
        }
    }
}
