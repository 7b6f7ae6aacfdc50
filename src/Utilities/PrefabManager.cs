/*
 * Pooled instantiation of prefabs by name. Awake sets the static instance, indexes the
 * inspector-assigned prefabs by GameObject name and gives each name an empty pool.
 * InstantiatePrefab prefers a name-plus-suffix variant when one exists, reuses a pooled object or
 * instantiates a fresh copy, and activates it. Recycle deactivates an object and adds it to the
 * pool for the name it is given.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
    public static PrefabManager instance;

    [HideInInspector]
    public GameObject[] prefabs;

    public string mobileSuffix = "_Mobile";

    Dictionary<string, GameObject> prefabLookup = new Dictionary<string, GameObject>();
    Dictionary<string, List<GameObject>> buffer = new Dictionary<string, List<GameObject>>();

    void Awake()
    {
        instance = this;

        for(int i = 0; i < prefabs.Length; i++)
        {
            // If two prefabs share a name, the later one replaces the earlier in the lookup and
            // its pool is reset.
            prefabLookup[prefabs[i].name] = prefabs[i];
            buffer[prefabs[i].name] = new List<GameObject>();
        }
    }

    public GameObject InstantiatePrefab(string type, bool ignoreSuffix = false)
    {
        //check if mobile version exists
        if (prefabLookup.ContainsKey(type + mobileSuffix) && !ignoreSuffix) {
            type += mobileSuffix;

            Debug.Log("Prefab Manager using mobile version of " + type);
        }

        if (!prefabLookup.ContainsKey(type)) {
            Debug.Log("Prefab Manager error: cannot instanciate - " + type + " not recognised");
            return null;
        }

        GameObject obj = null;

        //create new item if not in buffer
        if (!buffer.ContainsKey(type) || buffer[type].Count == 0) {
            obj = Instantiate(prefabLookup[type]) as GameObject;
            //remove (clone) from name
            obj.name = prefabLookup[type].name;
        }
        else {
            // Hands out the oldest pooled object first.
            obj = buffer[type][0];
            buffer[type].RemoveAt(0);
        }

        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// type must be the key the object was created under, including any mobile suffix. For a type
    /// with no pool, the object is left active and is not stored.
    /// </summary>
    public void Recycle(string type, GameObject go)
    {
		if (!buffer.ContainsKey(type)) {
			Debug.Log("Prefab Manager error: cannot recycle - type not recognised");
            return;
        }
           
        go.gameObject.SetActive(false);
        buffer[type].Add(go);
    }
}
