/*
 * Keeps one instance of each screen type under a shared canvas, plus a stack of the screens on
 * display with index 0 at the bottom. Show, Hide and the async loaders work on the static
 * registeredUI dictionary, keyed by type, and on displayedUIStack. Create and LoadingUIEnumerator
 * build a screen from the Resources prefab named after its type, register it and leave it inactive
 * until Show turns it on. Subclasses animate through the instance Show and Hide, and coroutines
 * run on the canvas component cached in instanceForCoroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public partial class BaseUI : MonoBehaviour
{
	public const string pathToUIPrefabs = "UI/";
	private static Dictionary<Type, BaseUI> registeredUI = new Dictionary<Type, BaseUI>();
	private static List<BaseUI> displayedUIStack = new List<BaseUI>();

	public static bool isInitialComponentRegistered = false;
	private static Transform mainCanvas;
	public static DontDublicateCanvas instanceForCoroutine;
    public static Transform MainCanvas
    {
        get
        {
            if (mainCanvas == null)
            {
                Canvas findCanvas = FindObjectOfType<Canvas>();
                if (findCanvas != null)
                {
					mainCanvas = findCanvas.transform;
				}
                else
                {
                    GameObject canvas = (GameObject)Instantiate(Resources.Load(pathToUIPrefabs + "Canvas"));
                    mainCanvas = canvas.transform;
                }

				instanceForCoroutine = mainCanvas.GetComponent<DontDublicateCanvas>();
            }

            return mainCanvas;
        }

        set
        {
            mainCanvas = value;
            instanceForCoroutine = mainCanvas.GetComponent<DontDublicateCanvas>();
        }
    }

	/// <summary>
	/// When set, HideDisplayedUI leaves the screen on the stack, so the loader can stay up while
	/// the screens around it change.
	/// </summary>
	private bool isNeedFreezeUIInDisplayStack = false;
	/// <summary>
	/// Screens with this cleared survive the cleanup LoadingUIEnumerator runs before switching
	/// scenes.
	/// </summary>
	private bool isNeedDestroyUIBetweenScenes = true;
	public bool IsShowed
	{
		get
		{
			if (displayedUIStack != null)
				foreach (BaseUI showedUI in displayedUIStack)
				{
					if (this == showedUI)
						return true;
				}
			return false;
		}
	}
	public static void Show<T>(int needLevel = 0, OnUIFinishLoading showingDelegate = null) where T : BaseUI
	{
		if (registeredUI.ContainsKey(typeof(T)))
		{
			// Out-of-range levels, including the -1 from ShowModal, put the screen on top of the
			// stack.
			if (needLevel < 0 || needLevel > displayedUIStack.Count)
			{
				needLevel = displayedUIStack.Count;
			}

			int findUIIndex = displayedUIStack.IndexOf(registeredUI[typeof(T)]);
			if (findUIIndex == needLevel)
			{
				return;
			}

			// Moving a screen that is already shown, e.g. stack [A, B, C] and Show<B>(0): B is
			// taken out and reinserted at 0, giving [B, A, C], and everything above it is hidden,
			// leaving [B]. OnShow, the animated Show and showingDelegate are not run again.
			if (findUIIndex != -1)
			{
				displayedUIStack[findUIIndex].transform.SetSiblingIndex(needLevel);
				BaseUI removeUI = displayedUIStack[findUIIndex];
				displayedUIStack.RemoveAt(findUIIndex);
				displayedUIStack.Insert(Mathf.Min(needLevel, displayedUIStack.Count), removeUI);
				HideDisplayedUI(needLevel + 1);
			}
			else
			{
				// Every unfrozen screen at or above the level is cleared before the new one takes
				// that slot; levels below are untouched, so the insert index never exceeds the
				// count.
				HideDisplayedUI(needLevel);

				displayedUIStack.Insert(needLevel, registeredUI[typeof(T)]);
				displayedUIStack[needLevel].transform.SetSiblingIndex(needLevel);
				displayedUIStack[needLevel].gameObject.SetActive(true);
				displayedUIStack[needLevel].OnShow();
				displayedUIStack[needLevel].Show(showingDelegate);
			}
		}
		else
		{
			Create<T>(needLevel);
			Show<T>(needLevel, showingDelegate);
		}
	}


	public static void ShowModal<T>(OnUIFinishLoading showingDelegate = null) where T : BaseUI
	{
		Show<T>(-1, showingDelegate);
	}

	static void HideDisplayedUI(int fromLevel = 0)
	{
		// Walks from the top down so removals don't shift indices still to be visited; frozen
		// screens keep their place.
		for (int i = displayedUIStack.Count - 1; i >= fromLevel; i--)
		{
			if (!displayedUIStack[i].isNeedFreezeUIInDisplayStack)
			{
				BaseUI hidingMenu = displayedUIStack[i];
				// The screen leaves the stack at once, before its hide animation ends; the
				// callback then deactivates it and moves it to the end of the canvas children.
				displayedUIStack.RemoveAt(i);
				hidingMenu.OnHide();
				hidingMenu.Hide(() =>
				{
					hidingMenu.gameObject.SetActive(false);
					hidingMenu.transform.SetAsLastSibling();
				});
			}
		}
	}

	public static T Create<T>(int interfaceLevel = 0) where T : BaseUI
	{
		if (registeredUI.ContainsKey(typeof(T)))
		{
			return (T)registeredUI[typeof(T)];
		}

		GameObject UIprefab = Resources.Load<GameObject>(pathToUIPrefabs + typeof(T).Name);
		return InitializeUIGameObject<T>(UIprefab, interfaceLevel);
	}

	static T InitializeUIGameObject<T>(GameObject UIprefab, int interfaceLevel) where T : BaseUI
	{
		// Screens already placed under the canvas are registered first, so one of them can be
		// returned instead of loading a duplicate.
		if (!isInitialComponentRegistered)
		{
			RegisterAllChildUI();
		}

		if (registeredUI.ContainsKey(typeof(T)))
		{
			return (T)registeredUI[typeof(T)];
		}

		GameObject UIGameObject;
		T script;

		if (UIprefab == null)
		{
			UIGameObject = new GameObject();
			script = UIGameObject.AddComponent<T>();
		}
		else
		{
			UIGameObject = Instantiate(UIprefab);
			script = UIGameObject.GetComponent<T>();
		}
		UIGameObject.name = typeof(T).Name;
		UIGameObject.GetComponent<RectTransform>().SetParent(MainCanvas, false);

		registeredUI.Add(typeof(T), script);
		script.Init();
		UIGameObject.SetActive(false);
		return script;
	}

	public static void Hide<T>(OnUIFinishLoading onFinishHiding = null) where T : BaseUI
	{
		if (registeredUI.ContainsKey(typeof(T)))
		{
			for (int i = 0; i < displayedUIStack.Count; i++)
			{
				if (displayedUIStack[i] == registeredUI[typeof(T)])
				{
					// The stack may change before an animated Hide ends, so the screen is kept, not i.
					BaseUI hidingUI = displayedUIStack[i];
					// Unlike HideDisplayedUI, the screen stays on the stack until the Hide
					// callback runs, and OnHide comes after deactivation.
					hidingUI.Hide(() =>
					{
						hidingUI.gameObject.SetActive(false);
						hidingUI.OnHide();
						hidingUI.transform.SetAsLastSibling();
						displayedUIStack.Remove(hidingUI);

						if (onFinishHiding != null)
						{
							onFinishHiding();
						}
					});
					break;
				}
			}
		}
	}

    public static void AsyncShowWithLoaderUI<T, LoaderUI>(int interfaceLevel = 0, OnUIFinishLoading loadingDelegate = null, string sceneName = "") where T : BaseUI where LoaderUI : BaseUI
    {
		// Trace for level 0 and a new scene: the loader goes to level 1 over the current screen.
		// Once its fade-in ends it is frozen and kept across scenes, and the old scene's screens
		// are destroyed. T is then created and shown at 0 below the frozen loader, and the second
		// Show<T>(0) returns early. Finally the loader is unfrozen and hidden, leaving only T.
		Show<LoaderUI>(interfaceLevel + 1, () =>
		{
			registeredUI[typeof(LoaderUI)].isNeedFreezeUIInDisplayStack = true;
			registeredUI[typeof(LoaderUI)].isNeedDestroyUIBetweenScenes = false;
			AsyncLoad<T>(interfaceLevel, () =>
			{
				Show<T>(interfaceLevel);
				registeredUI[typeof(LoaderUI)].isNeedFreezeUIInDisplayStack = false;
				registeredUI[typeof(LoaderUI)].isNeedDestroyUIBetweenScenes = true;
				Hide<LoaderUI>();
				if (loadingDelegate != null)
				{
					loadingDelegate();
				}
			}, sceneName);
		});
    }

	public static void AsyncLoad<T>(int interfaceLevel = 0, OnUIFinishLoading loadingDelegate = null, string sceneName = "") where T : BaseUI
	{
		instanceForCoroutine.StartCoroutine(LoadingUIEnumerator<T>(interfaceLevel, loadingDelegate, sceneName));
	}

	public static IEnumerator LoadingUIEnumerator<T>(int interfaceLevel = 0, OnUIFinishLoading loadingDelegate = null, string sceneName = "") where T : BaseUI
	{
		if (sceneName != string.Empty && Application.loadedLevelName != sceneName)
		{
            // Keys are gathered first because the dictionary cannot change while it is being
            // enumerated.
            List<Type> deleteUI = new List<Type>();
            foreach (KeyValuePair<Type, BaseUI> currentUI in registeredUI)
			{
				if (currentUI.Value.isNeedDestroyUIBetweenScenes)
				{
                    deleteUI.Add(currentUI.Key);
				}
			}
            foreach (Type deleteKey in deleteUI)
            {
                if( displayedUIStack.Contains( registeredUI[deleteKey] ) )
				{
					displayedUIStack.Remove(registeredUI[deleteKey]);
				}
                DestroyImmediate(registeredUI[deleteKey].gameObject);
				registeredUI.Remove(deleteKey);
            }

			AsyncOperation async = Application.LoadLevelAsync(sceneName);
            yield return async;
		}

		// A screen that is already registered is not shown here; only loadingDelegate runs.
		if (registeredUI.ContainsKey(typeof(T)))
		{
			if (loadingDelegate != null)
			{
				loadingDelegate();
			}
			yield break;
		}
        ResourceRequest UIrequest = Resources.LoadAsync(pathToUIPrefabs + typeof(T).Name);
		yield return UIrequest;

		InitializeUIGameObject<T>((GameObject)UIrequest.asset, interfaceLevel);
		Show<T>(interfaceLevel);
		if (loadingDelegate != null)
		{
			loadingDelegate();
		}
	}

	public static void UpdateInterface()
	{
		if (registeredUI != null)
			foreach (BaseUI updateUI in registeredUI.Values)
			{
				updateUI.UpdateState();
			}
	}

	public static void RegisterAllChildUI()
	{
		// Without an argument, GetComponentsInChildren skips inactive objects, so only active
		// screens are registered and pushed. Each goes in at its sibling index clamped to the
		// stack size, e.g. sibling indices 0 and 2 land at 0 and 1, and for duplicate types the
		// first one found is kept.
		BaseUI[] registeringUI = MainCanvas.GetComponentsInChildren<BaseUI>();
		for (int i = 0; i < registeringUI.Length; i++)
		{
			if (!registeredUI.ContainsKey(registeringUI[i].GetType()))
			{
				registeredUI.Add(registeringUI[i].GetType(), registeringUI[i]);
				displayedUIStack.Insert(Mathf.Min(registeringUI[i].transform.GetSiblingIndex(), displayedUIStack.Count), registeringUI[i]);
			}
		}
		isInitialComponentRegistered = true;
	}

	void Start()
	{
		if (!registeredUI.ContainsKey(this.GetType()))
		{
			RegisterAllChildUI();
		}
	}

	protected virtual void Init()
	{

	}

	/// <summary>
	/// The default Show and Hide finish at once; overrides must call the callback, since
	/// Hide&lt;T&gt; removes the screen from the stack only inside it.
	/// </summary>
	protected virtual void Show(OnUIFinishLoading onFinishShowing = null)
	{
		if (onFinishShowing != null)
		{
			onFinishShowing();
		}
	}
	protected virtual void Hide(OnUIFinishLoading onFinishHiding = null)
	{
		if (onFinishHiding != null)
		{
			onFinishHiding();
		}
	}

	protected virtual void OnShow()
	{

	}

	protected virtual void OnHide()
	{

	}

	protected virtual void OnDestroy()
	{
		registeredUI.Remove(this.GetType());
	}

	public virtual void UpdateState()
	{

	}
}
