using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GameLogic;
using UnityEngine;

// The engine's part in the tests: a fresh world, the boot scene, scene objects whose inspector fields
// get blank placeholders, and taps raised where a collider is seen by the object camera.
static class World {
	public static void Reset() {
		EngineHost.Reset();
		PlayerPrefs.DeleteAll();
		Google.analytics.events.Clear();
		EtceteraAndroid.alert = null;
		EtceteraAndroid.lastToast = null;
		EtceteraAndroid.progressDialogShown = false;
		InAppBilling.AnswerPaidForTest(false);
		typeof(FileManager).GetField("_userLevelsData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		RGBColor.colorModel = RGBColor.ColorModel.LIGHT_BASE;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
	}

	// A restart: the engine starts again with the boot scene, which loads the main menu; saved values stay.
	public static void Boot() {
		EngineHost.Reset();
		BootScene.Create();
		EngineHost.Run(4f);
	}

	public static void Run(float seconds) {
		EngineHost.Run(seconds);
	}

	// Runs frames until the fade ends and the level is loaded.
	public static string Loaded() {
		EngineHost.Run(1.5f);
		return Application.loadedLevelName;
	}

	public static Settings Settings {
		get { return GameObject.FindWithTag("Settings").GetComponent<Settings>(); }
	}

	public static void ObjectCamera() {
		GameObject camera = new GameObject("ObjectCamera");
		camera.tag = "ObjectCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<ObjectCameraInitialization>();
	}

	// A scene object with the script; its empty reference fields get blank objects, as a scene's art
	// (a blank GameObject has a renderer; a list or array gets one blank).
	// A prefab's blank objects are its children, and it leaves the scene as a prefab asset.
	public static T Script<T>(bool prefab = false) where T : MonoBehaviour {
		return (T)Script(typeof(T), prefab);
	}

	public static MonoBehaviour Script(Type type, bool prefab = false) {
		GameObject go = new GameObject(type.Name);
		go.SetActive(false);
		MonoBehaviour script = (MonoBehaviour)go.AddComponent(type);
		foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			Type part = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
			if (f.GetValue(script) != null) {
				continue;
			}
			if (f.FieldType == typeof(GameObject)) {
				GameObject blank = Blank(f.Name, go, prefab);
				blank.AddComponent<MeshRenderer>();
				f.SetValue(script, blank);
			}
			else if (typeof(Component).IsAssignableFrom(part) && part.Assembly != type.Assembly) {
				Component blank = Blank(f.Name, go, prefab).AddComponent(part);
				if (f.FieldType == part) {
					f.SetValue(script, blank);
				}
				else {
					IList list = f.FieldType.IsArray ? Array.CreateInstance(part, 1) : (IList)Activator.CreateInstance(f.FieldType);
					if (f.FieldType.IsArray) {
						list[0] = blank;
					}
					else {
						list.Add(blank);
					}
					f.SetValue(script, list);
				}
			}
		}
		if (prefab) {
			EngineHost.Prefab(go);
		}
		else {
			go.SetActive(true);
		}
		return script;
	}

	static GameObject Blank(string name, GameObject owner, bool child) {
		GameObject go = new GameObject(name);
		if (child) {
			go.transform.parent = owner.transform;
		}
		return go;
	}

	// Makes the object a button: a collider on the menu layer at a free spot of the screen.
	public static void Button(GameObject target, float x, float y, int layer = 13, float z = 0) {
		target.layer = layer;
		if (target.GetComponent<BoxCollider>() == null) {
			target.AddComponent<BoxCollider>().size = new Vector3(20, 20, 1);
		}
		target.transform.position = new Vector3(x, y, z);
	}

	// Where the object camera shows the object on the screen.
	public static Vector2 Point(GameObject target) {
		return GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>().WorldToScreenPoint(target.transform.position);
	}

	// A finger down, up and a tap at the object's place on the screen, seen by every recognizer.
	public static void Tap(GameObject target) {
		Tap(Point(target));
	}

	public static void Tap(Vector2 point) {
		FingerGestures.RaiseFingerDown(0, point);
		FingerGestures.RaiseFingerUp(0, point, 0.1f);
		foreach (TapGestureRecognizer recognizer in UnityEngine.Object.FindObjectsOfType(typeof(TapGestureRecognizer))) {
			recognizer.RaiseTap(point);
		}
		EngineHost.Frame();
	}
}
