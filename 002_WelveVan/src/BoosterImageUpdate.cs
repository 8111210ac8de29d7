/*
 * Shows the active booster's image, particle effect and timer display, or resets them when no
 * boost is running. UpdateBooster reads BoosterManager.Instance.ActiveBooster and turns it into a
 * multiplier, where 1 means no boost. It then picks one of two layouts, depending on whether
 * influenceText is assigned. Each layout either resets the display or shows the booster's look.
 * UpdateBooster is protected, so the code that decides when to refresh is outside this class.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class BoosterImageUpdate : MonoBehaviour {
	public Text influenceText;
	public GameObject inactiveBooster;
	public GameObject activeBooster;
	public Image boosterImage;
	public Sprite boosterFrendal;
	public Sprite boosterFlora;
	public Sprite boosterBoady;
	public Sprite boosterGeorge;
	public Sprite boosterAyce;
	public Sprite boosterSuper;
	public Sprite boosterMega;
	public Sprite boosterEpic;
	/// <summary>
	/// Set true when UpdateBooster shows an active booster and false when it resets to the resting
	/// look; nothing in this class reads it.
	/// </summary>
	protected bool _isStartCountDown = false;
	private Booster _booster;
	/// <summary>
	/// Multiplier of the current booster, 1 meaning no boost; with influenceText assigned it is
	/// printed as "3x" for an Influence of 3.
	/// </summary>
	protected int _boosterInfluence = 1;
	
	public void HideBooster(){
		boosterImage.gameObject.SetActive(false);
	}
	protected void UpdateBooster(ParticleSystem particle = null, Animator boosterTimeAnimator = null, Text boosterTime = null)
	{
		// Reset on every call, so a null ActiveBooster or one of type NONE leaves the multiplier
		// at 1 and selects the reset path below.
		_boosterInfluence = 1;
		_booster = null;
		_booster = BoosterManager.Instance.ActiveBooster;
		if (_booster != null && _booster.Type != BoosterType.NONE)
		{
			_boosterInfluence = _booster.Influence;
		}
		// Without influenceText the resting sprite is always boosterFrendal and no label is
		// written. With it, the resting sprite follows the current character and the multiplier
		// label is updated.
		if (influenceText == null){
			// The test is on the multiplier, not the type, so a booster whose Influence is 1 is
			// shown as if none were active.
			if (_boosterInfluence == 1){
				_isStartCountDown = false;
				if (boosterTimeAnimator != null)
				{
					boosterTimeAnimator.Play("Closed");
				}
				if (particle != null)
				{
					particle.Stop();
					particle.Clear();
					particle.gameObject.SetActive(false);
				}
				if (boosterTime != null)
				{
					boosterTime.text = "0:00";
				}
				boosterImage.SetNativeSize();
				
				// A missing resting sprite hides the image instead of showing an empty one.
				if (boosterFrendal == null){
					boosterImage.gameObject.SetActive(false);
				}else{
					boosterImage.gameObject.SetActive(true);
					boosterImage.sprite = boosterFrendal;
				}
				// activeBooster is only toggled when inactiveBooster is assigned.
				if (inactiveBooster != null){
					inactiveBooster.SetActive(true);
					if (activeBooster != null){
						activeBooster.SetActive(false);
					}	
				}
			}else{
				if (inactiveBooster != null){
					inactiveBooster.SetActive(false);	
					if (activeBooster != null){
						activeBooster.SetActive(true);
					}
				}	
				boosterImage.gameObject.SetActive(true);
				Color _pColor = Color.white;
				// A type other than SUPER, MEGA or EPIC keeps the previous sprite and gives the
				// particles white.
				switch (_booster.Type)
				{
				case BoosterType.SUPER:
					boosterImage.sprite = boosterSuper;
					_pColor = Color.green;
					break;
				case BoosterType.MEGA:
					boosterImage.sprite = boosterMega;
					// In this layout MEGA uses (0, 75/255, 1) rather than the pure blue used in
					// the labelled layout.
					_pColor = new Color(0,75.0f/255.0f,1);
					break;
				case BoosterType.EPIC:
					boosterImage.sprite = boosterEpic;
					_pColor = Color.red;
					break;
				}
				if (particle != null){
					// Particles only start playing in the GAME scene, read from
					// PlatformPanelManager or SceneManager depending on SINGLE_GAME_PLATFORM. The
					// colour is set in every scene, so a later Play uses it.
					if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME)){
						particle.gameObject.SetActive(true);
						particle.Play(true);
					}
					particle.startColor = _pColor;
				}
				if (boosterTimeAnimator != null)
				{
					boosterTimeAnimator.Play("Open");
				}
				boosterImage.SetNativeSize();
				_isStartCountDown = true;
			}
		}else{
			if (_boosterInfluence == 1){
				_isStartCountDown = false;
				if (boosterTimeAnimator != null)
				{
					boosterTimeAnimator.Play("Closed");
				}
				if (particle != null)
				{
					particle.Stop();
					particle.Clear();
					particle.gameObject.SetActive(false);
				}
				if (boosterTime != null)
				{
					boosterTime.text = "0:00";
				}
				// A character outside these five keeps whatever sprite was shown before.
				switch(PlayerProfile.currentCharacter){
				case CHARACTER.Frendal:
					boosterImage.sprite = boosterFrendal;
					break;
				case CHARACTER.Flora:
					boosterImage.sprite = boosterFlora;
					break;
				case CHARACTER.Boady:
					boosterImage.sprite = boosterBoady;
					break;
				case CHARACTER.George:
					boosterImage.sprite = boosterGeorge;
					break;
				case CHARACTER.Ayce:
					boosterImage.sprite = boosterAyce;
					break;
				}
				boosterImage.SetNativeSize();
				if (inactiveBooster != null){
					inactiveBooster.SetActive(true);
					if (activeBooster != null){	
						activeBooster.SetActive(false);
					}
				}
			}else{
				if (inactiveBooster != null){
					inactiveBooster.SetActive(false);	
					if (activeBooster != null){
						activeBooster.SetActive(true);
					}
				}	
				Color _pColor = Color.white;
				switch (_booster.Type)
				{
				case BoosterType.SUPER:
					boosterImage.sprite = boosterSuper;
					_pColor = Color.green;
					break;
				case BoosterType.MEGA:
					boosterImage.sprite = boosterMega;
					_pColor = Color.blue;
					break;
				case BoosterType.EPIC:
					boosterImage.sprite = boosterEpic;
					_pColor = Color.red;
					break;
				}
				if (particle != null){
					if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME)){
						particle.gameObject.SetActive(true);
						particle.Play(true);
					}
					particle.startColor = _pColor;
				}
				boosterImage.SetNativeSize();
				if (boosterTimeAnimator != null)
				{
					boosterTimeAnimator.Play("Open");
				}
				_isStartCountDown = true;
			}
			// Written in both states, so the resting look reads "1x".
			influenceText.text = _boosterInfluence+"x";
		}
	}
}
