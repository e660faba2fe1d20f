/*
 * Drives the launch pad panel. TickUpdate shows the rockets ready, what launching them would yield
 * and the cooldown since the last launch, and it enables the launch button only when rockets exist
 * and no cooldown is running. The button opens a confirmation naming the reward for the current
 * planet. Confirming starts a real-time sequence that plays the animation, moves and zooms the
 * camera onto the pad and steps the hex launch model through its wait and launch states. The
 * sequence finally calls GameControl.game.LaunchRockets and opens the reset panel. Setup binds a
 * pad; Clear detaches it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.map;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.ui
{
    public class UILaunchPad : MonoBehaviour, ITickable
    {
        public LaunchPad launchPad;
        public Button buttonCards;
        
        public TextMeshProUGUI rocketsToLaunch;
        public TextMeshProUGUI techPoints;
        public TextMeshProUGUI display;
        public GameObject Pressed;
        public Button Reset;
        public Image IconEarned;
        public PlayableDirector launchAnimation;
        public GameObject screenBlock;
        public UIConfirm resetConfirm;
        public UIResetPanel resetPanel;

        /// <summary>
        /// Rocket count last displayed; -1 means the texts need rewriting on the next TickUpdate.
        /// </summary>
        private long rockets;

        /// <summary>
        /// The panel starts with the confirmation, animation and screen block hidden and the
        /// display blank.
        /// </summary>
        public void Awake()
        {
            Reset.onClick.AddListener(OnStartReset);

            Pressed.gameObject.SetActive(false);

            buttonCards.onClick.AddListener(() =>
            {
                GameControl.game.OpenCards(launchPad);
            });

            resetConfirm.confirmed += OnConfirmed;
            resetConfirm.gameObject.SetActive(false);

            display.text = string.Empty;

            launchAnimation.Stop();
			launchAnimation.gameObject.SetActive(false);

            screenBlock.gameObject.SetActive(false);
        }

        /// <summary>
        /// Binds the panel to a pad, and the -1 sentinel makes the next TickUpdate rewrite the
        /// rocket texts. The earned icon follows the planet: colonists on Earth, build bots on
        /// Mars, tech points elsewhere.
        /// </summary>
        public void Setup(LaunchPad launchPad)
        {
            this.launchPad = launchPad;
            rockets = -1;
            ResetButtons();

            switch (GameControl.game.map.planet)
            {
                case Planet.Earth:
                    IconEarned.sprite = GameControl.game.values.commonGraphicAssets.spriteColonists;
                    break;
                case Planet.Mars:
                    IconEarned.sprite = GameControl.game.values.commonGraphicAssets.spriteBuildBots;
                    break;
                default:
					IconEarned.sprite = GameControl.game.values.commonGraphicAssets.spriteTechPoints;
					break;
            }
        }

        private void OnStartReset()
        {
            resetConfirm.gameObject.SetActive(true);

            switch (GameControl.game.map.planet)
            {
                case Planet.Earth:
                    resetConfirm.title.text = "Are you sure you want to Launch your Rockets ? \nYou will gain Colonists but will be unable to launch rockets for 24 hours.";
					break;
                case Planet.Mars:
					resetConfirm.title.text = "Are you sure you want to Launch your Rockets ? \nYou will gain Build Bots but will be unable to launch rockets for 24 hours.";
					break;
                default:
					resetConfirm.title.text = "Are you sure you want to Launch your Rockets ? \nYou will gain TechPoints but will be unable to launch rockets for 24 hours.";
					break;
            }
        }

        /// <summary>
        /// The camera glides over 4 seconds to 2 units above the pad while zooming to orthographic
        /// size 6, and OnLaunchMap runs 7 seconds later. The screen block stays shown for the whole
        /// sequence.
        /// </summary>
        private void OnConfirmed()
        {
            resetConfirm.gameObject.SetActive(false);
            Pressed.gameObject.SetActive(false);
            screenBlock.SetActive(true);
            launchAnimation.gameObject.SetActive(true);
            launchAnimation.Play();
            Vector3 position = HexMap.GetPosition(launchPad.tile.coords.row, launchPad.tile.coords.col);
            GameControl.game.touchCamera.transform.DOMove(new Vector3(position.x, position.y + 2f, -500f), 4f).OnUpdate(GameControl.game.touchCamera.UpdateCameraRectPosition);
            Camera.main.DOOrthoSize(6f, 4f);
            // The launch model is placed on the pad, shifted 0.24 units left on Mars. Only Earth,
            // Mars and Asteroids set a wait state.
            GameControl.game.hexMap.hexLaunch.transform.position = position;
            switch (GameControl.game.map.planet)
            {
                case Planet.Earth:
                    GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.EarthWait);
                    break;
                case Planet.Mars:
                    GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.MarsWait);
                    position.x -= 0.24f;
                    GameControl.game.hexMap.hexLaunch.transform.position = position;
                    break;
                case Planet.Asteroids:
                    GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.AsteroidWait);
                    break;
            }

            // The true argument makes this delay, like the one in OnLaunchMap, ignore
            // Time.timeScale.
            DOVirtual.DelayedCall(7f, OnLaunchMap, true);
        }

        /// <summary>
        /// Switches to the launch state and pulls the camera back to 10 units above the pad at size
        /// 10 over 4 seconds. OnLaunchedMap follows 5 seconds later, about 12 seconds after
        /// confirmation.
        /// </summary>
        private void OnLaunchMap()
        {
            switch (GameControl.game.map.planet)
            {
                case Planet.Earth:
                    GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.EarthLaunch);
                    break;
                case Planet.Mars:
                    GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.MarsLaunch);
                    break;
                case Planet.Asteroids:
                    GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.AsteroidLaunch);
                    break;
            }
            Vector3 position = HexMap.GetPosition(launchPad.tile.coords.row, launchPad.tile.coords.col);
            GameControl.game.touchCamera.transform.DOMove(new Vector3(position.x, position.y + 10f, -500f), 4f).OnUpdate(GameControl.game.touchCamera.UpdateCameraRectPosition);
            Camera.main.DOOrthoSize(10f, 4f);

            DOVirtual.DelayedCall(5f, OnLaunchedMap, true);
        }

        /// <summary>
        /// The reset panel is opened with the pad before LaunchRockets runs. Then the screen block
        /// and animation are hidden, the panel slides back to its anchored origin, and the launch
        /// button is hidden again.
        /// </summary>
        private void OnLaunchedMap()
        {
            GameControl.game.hexMap.hexLaunch.SetState(HexLaunch.LaunchState.Idle);
			resetPanel.Open(launchPad);
			GameControl.game.LaunchRockets(launchPad);
			screenBlock.SetActive(false);
			launchAnimation.gameObject.SetActive(false);
			(transform as RectTransform).DOAnchorPos(Vector2.zero, 0.7f);
            ResetButtons();
		}

        /// <summary>
        /// Dropping the pad makes TickUpdate return at once until Setup binds another.
        /// </summary>
        public void Clear()
        {
            if (launchPad != null)
                launchPad = null;
        }

        /// <summary>
        /// Hides the launch button and shows the pressed state in its place.
        /// </summary>
        private void ResetButtons()
        {
            Reset.gameObject.SetActive(false);
            Pressed.gameObject.SetActive(true);
        }

        public void TickUpdate()
        {
            if (launchPad == null)
                return;
            try
            {
                // Rocket texts are rebuilt only when the count differs from the one last shown.
                if (launchPad != null && launchPad.rockets != rockets)
                {
                    if (launchPad.rockets > 0)
                    {
                        double rocketCash = 0;
                        // Earth and Mars yield rockets × SpecialCashPerRocket × launchBoost; for
                        // example, 5 rockets at 20 each with boost 1.5 give +150. Other planets
                        // use a flat 122 per rocket with no boost, so 5 rockets give +610.
                        switch (GameControl.game.map.planet)
                        {
                            case Planet.Earth:
                            case Planet.Mars:
                                rocketCash = launchPad.rockets * GameControl.game.map.mapValues.SpecialCashPerRocket * launchPad.launchBoost;
                                break;
                            default:
                                rocketCash = launchPad.rockets * 122L;
                                break;
                        }
                        rocketsToLaunch.text = Formater.FormatNumber(launchPad.rockets, true);
                        techPoints.text = "+" + Formater.FormatNumber(rocketCash, true);
                        Reset.gameObject.SetActive(true);
                        Pressed.gameObject.SetActive(false);
                    }
                    else
                    {
                        rocketsToLaunch.text = "0";
                        techPoints.text = "+0";
                        ResetButtons();
                    }
                    rockets = launchPad.rockets;
                }

                // TimeSpan.Days counts whole days, so any launch less than 24 hours ago counts as
                // cooling down. For example, a launch 3 hours ago leaves 21 hours, shown as "Next
                // Launch in: 21h 0m".
                System.TimeSpan dif = System.DateTime.Now - launchPad.lastLaunch;
                if (dif.Days < 1)
                {
                    dif = launchPad.lastLaunch + System.TimeSpan.FromDays(1) - System.DateTime.Now;
                    display.text = "Next Launch in: " + dif.Hours + "h " + dif.Minutes + "m";
                    // During cooldown, the button is hidden and rockets is reset to -1, so the
                    // rocket texts are recomputed on every tick. Once the cooldown ends, the
                    // button stays on if rockets remain.
                    ResetButtons();
                    rockets = -1;
                }
                else
                {
                    display.text = "Press to Launch Rockets!";
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
        }
    }
}
