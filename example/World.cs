using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Does the Unity host's part: the player settings, the GameCore prefab with every manager, the
/// dialog prefabs, the project context (PhoenixInstaller) and the scenes "MainMenu" and "Loading"
/// laid out as the Unity scenes would hold them. The tests reuse it.
/// </summary>
public static class World
{
	public static DiContainer Container;
	public static GameObject GameCorePrefab;
	public static readonly Dictionary<Type, BaseGameDialog> Dialogs = new Dictionary<Type, BaseGameDialog>();

	/// <summary>
	/// A new world: the engine is reset, setup runs (e.g. PlayerPrefs of an earlier start), the
	/// project context is installed and "MainMenu" is loaded and started.
	/// </summary>
	public static void Boot(Action setup = null, string dataPath = null)
	{
		// dataPath: an earlier world's persistentDataPath, for a restart on the same device.
		Host.Reset(dataPath);
		Application.productName = "Arcade Classic";
		Application.version = "1.0.0";
		if (setup != null)
		{
			setup();
		}
		BuildDialogs();
		GameCorePrefab = Prefab("GameCore");
		foreach (Type type in new Type[] { typeof(NetworkManager), typeof(AccountManager), typeof(GameManager), typeof(SceneController),
			typeof(AudioController), typeof(AdsManager), typeof(AnalyticsManager), typeof(GameInputController), typeof(CaldeZa.PhoenixSDK),
			typeof(SaveManager), typeof(CloudSaveManager), typeof(FacebookManager), typeof(WebviewManager), typeof(IAPManager),
			typeof(PushNotificationManager), typeof(ServicesManager), typeof(LocationManager) })
		{
			Fill(GameCorePrefab.AddComponent(type));
		}
		GameObject context = new GameObject("ProjectContext");
		PhoenixInstaller installer = context.AddComponent<PhoenixInstaller>();
		installer.gameCore = GameCorePrefab;
		installer.Container = Container = new DiContainer();
		installer.InstallBindings();
		Container.ResolveAll();
		UnityEngine.Object.DontDestroyOnLoad(context);
		Host.RegisterScene("MainMenu", BuildMainMenu);
		Host.RegisterScene("Loading", BuildLoading);
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
		Host.Step();
	}

	public static BaseGameScene Scene
	{
		get { return UnityEngine.Object.FindObjectOfType<BaseGameScene>(); }
	}

	public static T Top<T>() where T : BaseGameDialog
	{
		BaseGameScene scene = Scene;
		return scene == null || scene.dialogStack.Count == 0 ? null : scene.dialogStack[scene.dialogStack.Count - 1] as T;
	}

	public static T Core<T>() where T : Component
	{
		return GameObject.Find("GameCore(Clone)").GetComponent<T>();
	}

	static void BuildDialogs()
	{
		Dialogs.Clear();
		Type[] types = { typeof(DialogLoading), typeof(DialogConfirmation), typeof(Dialog2Buttons), typeof(DialogSettings),
			typeof(DialogSubscribeNews), typeof(DialogSaveLoad), typeof(DialogStartGame), typeof(DialogSendMessage),
			typeof(DialogRemoveAds), typeof(DialogRemoveDescAds), typeof(DialogDorbetorForever), typeof(DialogPause) };
		foreach (Type type in types)
		{
			Dialogs[type] = (BaseGameDialog)Prefab(type.Name).AddComponent(type);
		}
		foreach (BaseGameDialog dialog in Dialogs.Values)
		{
			Fill(dialog);
		}
		// The remove-ads items are buttons in the prefab (InitItems sets their interactable).
		DialogRemoveAds removeAds = (DialogRemoveAds)Dialogs[typeof(DialogRemoveAds)];
		removeAds.productItem.AddComponent<Button>();
		removeAds.subscriptionItem.AddComponent<Button>();
		// Their hint prefab fields are typed BaseGameDialog, so Fill can't tell which prefab they take.
		removeAds.prefabRemoveAdsDescDialog = Dialogs[typeof(DialogRemoveDescAds)];
		((DialogDorbetorForever)Dialogs[typeof(DialogDorbetorForever)]).mPrefabRemoveAdsDescDialog = Dialogs[typeof(DialogRemoveDescAds)];
	}

	/// <summary>
	/// Lays a GameObject out as the scene or prefab would: every UI field left empty gets a child
	/// named after the field holding that component; a field of a dialog type gets its prefab.
	/// </summary>
	static void Fill(Component component)
	{
		for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (field.GetValue(component) != null || field.IsDefined(typeof(InjectAttribute), true))
				{
					continue;
				}
				Type fieldType = field.FieldType;
				if (typeof(BaseGameDialog).IsAssignableFrom(fieldType))
				{
					if (!field.Name.ToLower().Contains("prefab"))
					{
						continue;
					}
					BaseGameDialog prefab;
					if (Dialogs.TryGetValue(fieldType, out prefab))
					{
						field.SetValue(component, prefab);
					}
				}
				else if (fieldType == typeof(GameObject))
				{
					field.SetValue(component, Child(component.gameObject, field.Name));
				}
				else if (fieldType == typeof(Text) || fieldType == typeof(Button) || fieldType == typeof(Image) || fieldType == typeof(Toggle)
					|| fieldType == typeof(InputField) || fieldType == typeof(Animator) || fieldType == typeof(MyClasses.MyUGUIButton))
				{
					Component child = Child(component.gameObject, field.Name).AddComponent(fieldType);
					if (fieldType == typeof(Button))
					{
						// A UI button draws through the Image beside it, as Unity's default button.
						child.gameObject.AddComponent<Image>();
					}
					field.SetValue(component, child);
					Fill(child);
				}
			}
		}
	}

	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(Host.PrefabRoot);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	/// <summary>
	/// The scene's objects are built under an inactive root, injected, then activated, as
	/// Zenject's scene context injects before Awake.
	/// </summary>
	static T SceneRoot<T>(string name, Action<GameObject, T> layout) where T : BaseGameScene
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		T scene = root.AddComponent<T>();
		layout(root, scene);
		Fill(scene);
		Container.InjectGameObject(root);
		root.SetActive(true);
		return scene;
	}

	static void BuildMainMenu()
	{
		new GameObject("MainMenuAnimator").AddComponent<MainMenuAnimator>().backgroundMusic = new AudioClip();
		SceneRoot<MainMenuScene>("MainMenuScene", (root, scene) =>
		{
			scene.prefabSetting = Dialogs[typeof(DialogSettings)];
			scene.prefabEmail = Dialogs[typeof(DialogSendMessage)];
			scene.prefabStartGame = Dialogs[typeof(DialogStartGame)];
			scene.prefabSaveLoad = Dialogs[typeof(DialogSaveLoad)];
			scene.prefabLoadingAd = Dialogs[typeof(DialogLoading)];
			scene.prefabRemoveAds = Dialogs[typeof(DialogRemoveAds)];
			scene.prefabDorbetorForever = Dialogs[typeof(DialogDorbetorForever)];
			scene.prefabSubscribeNews = Dialogs[typeof(DialogSubscribeNews)];
			scene.sceneOpener = Child(root, "SceneOpener").AddComponent<SceneOpener>();
			GameObject webview = Child(root, "webviewNews");
			Child(webview, "NewsWebview").AddComponent<RectTransform>();
			Child(webview, "IconLoading");
			webview.SetActive(false);
			scene.webviewNews = webview;
		});
	}

	static void BuildLoading()
	{
		new GameObject("UICamera");
		SceneRoot<PlayGameScene>("PlayGameScene", (root, scene) =>
		{
			scene.phoenixManager = Child(root, "PhoenixManager").AddComponent<PhoenixManager>();
			scene.prefabSetting = Dialogs[typeof(DialogSettings)];
			scene.phoenixManager.dialogRewind = Child(root, "DialogRewind").AddComponent<DialogRewind>();
			Fill(scene.phoenixManager.dialogRewind);
			scene.phoenixManager.dialogRewind.m_PopUp.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// The handlers that the prefabs and scenes wire to a button the code can turn off, with that
	/// button's field.
	/// </summary>
	static readonly Dictionary<string, string> ButtonOfHandler = new Dictionary<string, string>
	{
		{ "OnBtnSendClicked", "btnSend" }, { "OnButtonThisGameClicked", "productItem" }, { "OnNoAdsButtonClicked", "btnNoAds" },
		{ "OnBtnSocialClicked", "btnLeader" }, { "OnButtonBuyPremiumClicked", "mBuyFor" },
	};

	/// <summary>
	/// Calls a button's handler as its On Click would: on the topmost open dialog that has it,
	/// else on the scene's objects; a button that is off takes no tap (reported). Returns false when
	/// nothing has it.
	/// </summary>
	public static bool Tap(string method, string arg = null)
	{
		BaseGameScene scene = Scene;
		List<Component> targets = new List<Component>();
		// An open dialog covers the scene: only the top one takes taps.
		if (scene != null && scene.dialogStack.Count > 0)
		{
			targets.Add(scene.dialogStack[scene.dialogStack.Count - 1]);
		}
		else if (scene != null)
		{
			targets.Add(scene);
			targets.AddRange(scene.GetComponentsInChildren<MonoBehaviour>());
		}
		foreach (Component target in targets)
		{
			MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == method);
			if (info != null)
			{
				FieldInfo field = ButtonOfHandler.TryGetValue(method, out string name) ? target.GetType().GetField(name) : null;
				object wired = field == null ? null : field.GetValue(target);
				GameObject go = wired is Component component ? component.gameObject : wired as GameObject;
				Button button = go == null ? null : go.GetComponentsInChildren<Button>().FirstOrDefault();
				if (button != null && !button.interactable)
				{
					Host.Report("[UI] " + name + " is off: the tap does nothing");
					return true;
				}
				info.Invoke(target, info.GetParameters().Select(p => Argument(p, arg)).ToArray());
				return true;
			}
		}
		return false;
	}

	static object Argument(ParameterInfo parameter, string arg)
	{
		if (parameter.ParameterType == typeof(bool))
		{
			return arg != "false";
		}
		if (parameter.ParameterType == typeof(int))
		{
			return arg == null ? 0 : int.Parse(arg);
		}
		return parameter.ParameterType == typeof(string) ? arg : null;
	}

	/// <summary>
	/// Types into the top dialog's input field and raises its value-changed handler.
	/// </summary>
	public static bool TypeInto(string field, string text)
	{
		BaseGameScene scene = Scene;
		if (scene == null || scene.dialogStack.Count == 0)
		{
			return false;
		}
		BaseGameDialog dialog = scene.dialogStack[scene.dialogStack.Count - 1];
		FieldInfo info = dialog.GetType().GetField(field);
		InputField input = info == null ? null : info.GetValue(dialog) as InputField;
		if (input == null)
		{
			return false;
		}
		input.text = text;
		string name = field.StartsWith("input") ? field.Substring(5) : field;
		MethodInfo handler = dialog.GetType().GetMethod("On" + name + "FieldChange");
		if (handler != null)
		{
			handler.Invoke(dialog, new object[] { text });
		}
		return true;
	}

	public static string Describe()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine("scene: " + Host.CurrentScene);
		BaseGameScene scene = Scene;
		if (scene != null && scene.dialogStack.Count == 0)
		{
			// The scene's own texts, buttons, the alerts that show and the rewind popup while open.
			DescribeTextsAndButtons(sb, scene, "  ");
			foreach (FieldInfo field in scene.GetType().GetFields().Where(f => f.Name.StartsWith("alert")))
			{
				if (((GameObject)field.GetValue(scene)).activeInHierarchy)
				{
					sb.AppendLine("  " + field.Name + ": shows");
				}
			}
			foreach (DialogRewind rewind in scene.GetComponentsInChildren<DialogRewind>())
			{
				if (rewind.m_PopUp.gameObject.activeInHierarchy && rewind.m_PopUp.PlayedState == "Open")
				{
					sb.AppendLine("  rewind popup open: OnRewindYes, OnRewindNo");
				}
			}
		}
		for (int i = scene == null ? -1 : scene.dialogStack.Count - 1; i >= 0; i--)
		{
			BaseGameDialog dialog = scene.dialogStack[i];
			sb.AppendLine("  dialog " + dialog.GetType().Name);
			IEnumerable<string> buttons = dialog.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.Where(m => m.Name.StartsWith("On") && m.Name.EndsWith("Clicked")).Select(m => m.Name).Distinct();
			DescribeTextsAndButtons(sb, dialog, "    ", "    buttons: " + string.Join(", ", buttons));
		}
		foreach (string line in Host.TakeReports())
		{
			sb.AppendLine("  " + line);
		}
		return sb.ToString();
	}

	static void DescribeTextsAndButtons(System.Text.StringBuilder sb, Component root, string indent, string handlers = null)
	{
		foreach (Text text in root.GetComponentsInChildren<Text>())
		{
			if (!string.IsNullOrEmpty(text.text))
			{
				sb.AppendLine(indent + text.name + ": " + text.text.Replace("\n", " "));
			}
		}
		if (handlers != null)
		{
			sb.AppendLine(handlers);
		}
		foreach (Button button in root.GetComponentsInChildren<Button>())
		{
			sb.AppendLine(indent + button.name + (button.interactable ? ": on" : ": off"));
		}
	}
}
