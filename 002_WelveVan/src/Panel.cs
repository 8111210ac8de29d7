using UnityEngine;

/// <summary>
/// One screen of the shell. PanelManager activates it, runs Init once, FadeIn on open and
/// OnPanelReady/AddListeners once the fade is over; on close RemoveListeners and FadeOut, then
/// deactivates it. Subclasses set _panelType in Init.
/// </summary>
public class Panel : MonoBehaviour
{
	public Animator animator;

	[SerializeField]
	protected internal PANEL _panelType = PANEL.NONE;
	protected bool _isShowStripPanel;
	protected bool _isConnect = true;
	protected bool _isInit;
	protected bool _isReady;

	public PANEL type
	{
		get { return _panelType; }
	}

	public bool isInit
	{
		get { return _isInit; }
	}

	public bool isReady
	{
		get { return _isReady; }
	}

	/// <summary>
	/// Setting the connection state hands it to the panel's UpdateConnection.
	/// </summary>
	public bool isConnect
	{
		get { return _isConnect; }
		set
		{
			_isConnect = value;
			UpdateConnection();
		}
	}

	public virtual void Init()
	{
		_isInit = true;
	}

	/// <summary>
	/// The enable step a subclass calls from its own OnEnable: a panel enabled before
	/// PanelManager has seen it is still initialised once.
	/// </summary>
	public void OnEnabled()
	{
		_isReady = false;
		if (!_isInit)
		{
			Init();
		}
	}

	public virtual void FadeIn()
	{
	}

	public virtual void FadeOut()
	{
	}

	public virtual void OnPanelReady()
	{
		_isReady = true;
	}

	public virtual void AddListeners()
	{
	}

	public virtual void RemoveListeners()
	{
	}

	protected virtual void UpdateConnection()
	{
	}
}
