using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the shell's panels. A panel is a Panel component already in the scene (or
/// instantiated from a prefab by its scene). A type with no panel present still becomes the
/// current type, held by an empty stand-in Panel, so the flow after OpenPanel reads the state it
/// expects.
/// </summary>
public class PanelManager : MonoBehaviour
{
	private static PanelManager _instance;

	private List<Panel> _panels = new List<Panel>();
	private Dictionary<PANEL, Panel> _emptyPanels = new Dictionary<PANEL, Panel>();

	private Panel _currentPanel;
	private Panel _lastPanel;
	private PANEL _type = PANEL.NONE;
	private PANEL _lastType = PANEL.NONE;
	private bool _openingNewPanel;
	private int _openCount;

	public static PanelManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PanelManager)) as PanelManager;
				if (_instance == null)
				{
					_instance = new GameObject("PanelManager").AddComponent<PanelManager>();
				}
			}
			return _instance;
		}
	}

	public PANEL type
	{
		get { return _type; }
	}

	public PANEL lastType
	{
		get { return _lastType; }
	}

	public Panel currentPanel
	{
		get { return _currentPanel; }
	}

	public Panel lastPanel
	{
		get { return _lastPanel; }
	}

	/// <summary>
	/// True from OpenPanel until the new panel is ready.
	/// </summary>
	public bool OpeningNewPanel
	{
		get { return _openingNewPanel; }
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		DontDestroyOnLoad(gameObject);
		CheckPanelAgain();
	}

	/// <summary>
	/// Collects every Panel of the loaded scenes, inactive ones included, and initialises the new
	/// ones so their types are known. Scenes call it after adding panels.
	/// </summary>
	public void CheckPanelAgain()
	{
		_panels.RemoveAll(p => p == null);
		foreach (GameObject root in FindObjectsOfType<GameObject>())
		{
			if (root.transform.parent != null)
				continue;
			foreach (Panel panel in root.GetComponentsInChildren<Panel>(true))
			{
				if (!_panels.Contains(panel) && !_emptyPanels.ContainsValue(panel))
				{
					_panels.Add(panel);
					panel.Init();
				}
			}
		}
	}

	/// <summary>
	/// Closes the current panel (if another) and opens the panel of the type.
	/// </summary>
	public void OpenPanel(PANEL toType)
	{
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.SwitchingToPanel(toType);
		}
		Panel panel = FindPanel(toType);
		if (panel == null)
		{
			CheckPanelAgain();
			panel = FindPanel(toType);
		}
		if (panel == null)
		{
			panel = EmptyPanel(toType);
		}

		if (_type != PANEL.NONE)
		{
			_lastPanel = _currentPanel;
			_lastType = _type;
			if (_currentPanel != null && _currentPanel != panel)
			{
				HidePanel(_currentPanel, null);
			}
		}

		_type = toType;
		_currentPanel = panel;
		_openingNewPanel = true;
		int openCount = ++_openCount;

		panel.gameObject.SetActive(true);
		if (!panel.isInit)
		{
			panel.Init();
		}
		panel.FadeIn();
		ForegroundManager.Instance.CheckPanel(panel, true);
		StartCoroutine(WaitForOpen(panel, openCount));
	}

	/// <summary>
	/// Closes the current panel; the callback runs once it has faded out (at once when no panel
	/// is open). The type becomes NONE.
	/// </summary>
	public void CloseCurrentPanel(Action callback = null)
	{
		Panel panel = _currentPanel;
		if (_type != PANEL.NONE)
		{
			_lastPanel = _currentPanel;
			_lastType = _type;
		}
		_type = PANEL.NONE;
		_currentPanel = null;
		_openingNewPanel = false;
		_openCount++;

		if (panel == null)
		{
			if (callback != null)
				callback();
			return;
		}
		ForegroundManager.Instance.CheckPanel(panel, false);
		HidePanel(panel, callback);
	}

	private void HidePanel(Panel panel, Action callback)
	{
		panel.RemoveListeners();
		panel.FadeOut();
		StartCoroutine(WaitForClose(panel, callback));
	}

	IEnumerator WaitForOpen(Panel panel, int openCount)
	{
		yield return null;
		if (openCount == _openCount && panel != null && _currentPanel == panel)
		{
			_openingNewPanel = false;
			panel.OnPanelReady();
			panel.AddListeners();
		}
	}

	IEnumerator WaitForClose(Panel panel, Action callback)
	{
		yield return null;
		if (panel != null && panel != _currentPanel)
		{
			panel.gameObject.SetActive(false);
		}
		if (callback != null)
			callback();
	}

	private Panel FindPanel(PANEL toType)
	{
		_panels.RemoveAll(p => p == null);
		foreach (Panel panel in _panels)
		{
			if (panel.type == toType)
				return panel;
		}
		return null;
	}

	private Panel EmptyPanel(PANEL toType)
	{
		Panel panel;
		if (!_emptyPanels.TryGetValue(toType, out panel) || panel == null)
		{
			GameObject go = new GameObject(toType.ToString());
			go.transform.SetParent(transform);
			go.SetActive(false);
			panel = go.AddComponent<Panel>();
			panel._panelType = toType;
			_emptyPanels[toType] = panel;
		}
		return panel;
	}
}
