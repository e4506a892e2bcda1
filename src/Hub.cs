/*
 * Keeps a scene-wide registry of objects, reached through a static instance that Awake sets. Lists
 * are keyed by the name of the type argument. Register appends and allows duplicates, Unregister
 * removes one entry or logs a message, GetAll yields the entries lazily and GetSingle returns the
 * first entry or null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hub : MonoBehaviour
{	
	static Hub instance;
	
	Dictionary<string, List<Object>> registry = new Dictionary<string, List<Object>>();
	
	public static void Register<T>(T component) where T : Object {
		// Only the type argument's name is used, so Register<Base>(x) and GetSingle<Derived>()
		// look in different lists even for the same object.
		string typeName = typeof(T).Name;
		
		List<Object> list;
		if (!instance.registry.TryGetValue(typeName, out list)) {
			list = new List<Object>();
			instance.registry.Add(typeName, list);
		}
		
		list.Add(component);
	}
	
	public static void Unregister<T>(T component) where T : Object {
		string typeName = typeof(T).Name;
		
		List<Object> list;
		if (!instance.registry.TryGetValue(typeName, out list) || !list.Remove(component)) {
			Debug.Log("Attempt to unregister an unregistered object", component);
		}
	}

	public static IEnumerable<T> GetAll<T>() where T : Object {
		string typeName = typeof(T).Name;
		
		List<Object> list;
		if (instance.registry.TryGetValue(typeName, out list)) {
			foreach (var item in list) {
				// The list is read while the caller enumerates, so calling Register or Unregister
				// for the same type during a foreach throws InvalidOperationException.
				yield return (T)item;
			}
		}
	}
	
	public static T GetSingle<T>() where T : Object {
		string typeName = typeof(T).Name;
		
		List<Object> list;
		if (instance.registry.TryGetValue(typeName, out list) && list.Count > 0) {
			return (T)list[0];
		} else {
			return null;
		}
	}
	
	void Awake () {
		if (instance != null) {
			Debug.LogError("There are multiple Hub Components in this scene.");
		}
		// A second Hub logs an error but still takes over, so the Hub whose Awake runs last is
		// used.
		instance = this;
	}
	
	void OnApplicationExit () {
		instance = null;
	}
}
