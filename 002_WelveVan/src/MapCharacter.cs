/*
 * Places the world-map character on the map button of the current game and makes it wave at random
 * intervals. On enable it reads the game info, either from the platform panel or the scene
 * manager, and maps the game id to a button number. MoveToLevel then moves the character to that
 * level's path pivot and triggers a wave. SetCharacter swaps the animated model under this
 * transform, and Update counts down to the next wave.
 */
using UnityEngine;
using TALNETRO;

public class MapCharacter : Singleton<MapCharacter>
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private RuntimeAnimatorController controller, dogeController;
    [SerializeField]
    private Vector3 offset;

    private float waveDelay = 0;


    void OnEnable()
    {
        // Button 1 is used when there is no game info and for any id the switch does not list.
        int buttonNum = 1;
        GameInfo gameInfo = Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.gameInfo : TALNETRO.SceneManager.Instance.gameInfo;
        if (gameInfo != null)
        {
            switch (gameInfo.Id)
            {
                case GameId.BeamingBoxes:
                    buttonNum = 1;
                    break;

                case GameId.BubblingAbyss:
                    buttonNum = 10;
                    break;

                case GameId.ChronoCombine:
                    buttonNum = 2;
                    break;

                case GameId.WelveVan:
                    buttonNum = 3;
                    break;

                case GameId.DepthDodge:
                    buttonNum = 11;
                    break;

                case GameId.DynamicDash:
                    buttonNum = 4;
                    break;

                case GameId.GalacticGateways:
                    buttonNum = 5;
                    break;

                case GameId.GustyGrove:
                    buttonNum = 13;
                    break;

                case GameId.KineticConsole:
                    buttonNum = 9;
                    break;

                case GameId.OuterOrbit:
                    buttonNum = 12;
                    break;

                case GameId.RoverRanger:
                    buttonNum = 6;
                    break;

                case GameId.SimpleStrider:
                    buttonNum = 14;
                    break;

                case GameId.TerraRova:
                    buttonNum = 15;
                    break;

                case GameId.ThrustVector:
                    buttonNum = 7;
                    break;

                case GameId.TotalRecall:
                    buttonNum = 8;
                    break;

                default:
                    buttonNum = 1;
                    break;
            }
        }
        // The character is moved before LevelsMap.Reset is called.
        MoveToLevel(buttonNum);
        LevelsMap.Instance.Reset();
    }

    public void MoveToLevel(int buttonNum)
    {
        // If no level is returned, the character keeps its position but still waves.
        MapLevel newLevel = LevelsMap.Instance.GetLevel(buttonNum);
        if (newLevel != null)
        {
            transform.position = newLevel.PathPivot.transform.position;
        }
        Wave();
    }

    private void Wave()
    {
        animator.SetTrigger("Wave");
        // The next wave comes after a random 0 to 30 seconds; for example, a Random.value of 0.5
        // gives 15 seconds.
        waveDelay = Random.value * 30f;
    }

    public void SetCharacter(int c)
    {
        // The old model is destroyed so only the new instance stays as the animator.
        if (animator != null)
            Destroy(animator.gameObject);

        Animator selected = DB.Database<DB.Character>.Instance.Get(c).Model;
        animator = Instantiate(selected, this.transform);
        animator.transform.localPosition = Vector3.zero;
        animator.transform.localScale = Vector3.one;
        // Index 10 gets its own controller; every other index gets the shared controller.
        animator.runtimeAnimatorController = (c == 10) ? dogeController : controller;
    }

    void Update()
    {
        // waveDelay is set by Wave on enable, so the countdown starts from that random delay.
        waveDelay -= Time.deltaTime;
        if (waveDelay <= 0)
            Wave();
    }

}
