/*
 * Options window that shows saved statistics and settings and lets the player change sound,
 * display and account state. Awake wires every button once and hides the new-game confirm. Open
 * then reads the current mute flags, display flags and sign-in state into the controls. Each sound
 * setting uses a pair of buttons, and only one of each pair is visible at a time. Account buttons
 * sign in to or out of Google Play Games through the Social API and update the status label.
 * Starting a new game needs a confirmation before GameControl.NewGame runs.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using DG.Tweening;
using GooglePlayGames;
using meldenex.data;
using GooglePlayGames.BasicApi;
using meldenex.utils;
using TMPro;
using UnityEngine.SocialPlatforms;

namespace meldenex.ui.panels
{
    public class UIOptions : UIWindow {
		public Button toggleSFXOn;
		public Button toggleSFXOff;
		public Button toggleMusicOn;
		public Button toggleMusicOff;
		public Toggle showIcons;
		public Toggle showNumbers;
		public Button GPConnect;
		public Button GPDisconnect;
		public TextMeshProUGUI GPStatus;

		public Button Close;
		public Button NewGame;
		public Button SaveGame;
		public TextMeshProUGUI LastSaveLabel;
		public TextMeshProUGUI Stats;
		public TextMeshProUGUI version;
		public UIConfirm newGameConfirm;

		public PressHandler RateUS;
		public PressHandler Contact;
		public PressHandler Twitter;
		public PressHandler FB;

		public void Awake()
		{
			Close.onClick.AddListener(CloseWindow);
			NewGame.onClick.AddListener(OnConfirm);
			SaveGame.onClick.AddListener(OnSaveGame);
			RateUS.OnPress.AddListener(OnRateUS);
			Contact.OnPress.AddListener(OnContact);
			Twitter.OnPress.AddListener(OnTwitter);
			FB.OnPress.AddListener(OnFB);
			version.text = "Rocket Valley Tycoon A 1.0f";
			toggleSFXOn.onClick.AddListener(OnSFXToggleOn);
			toggleSFXOff.onClick.AddListener(OnSFXToggleOff);
			toggleMusicOn.onClick.AddListener(OnMusicToggleOn);
			toggleMusicOff.onClick.AddListener(OnMusicToggleOff);
			showIcons.onValueChanged.AddListener(OnShowIcons);
			showNumbers.onValueChanged.AddListener(OnShowNumbers);
			GPConnect.onClick.AddListener(OnGPConnect);
			GPDisconnect.onClick.AddListener(OnGPDisconnect);
			newGameConfirm.confirmed += OnNewGame;
			// Hidden at start so the New Game button only ever shows it.
			newGameConfirm.gameObject.SetActive(false);
		}

		public void Open()
		{
			OpenWindow();
			// Stats are recomputed on every open, so they reflect the current map values rather
			// than those seen at Awake.
			Stats.text = "Resets: " + GameControl.game.map.resets + "\n" +
				"Life time cash:" + Formater.FormatNumber(GameControl.game.map.lifeTimeCash, true) + "\n" +
				"Cash Session:" + Formater.FormatNumber(GameControl.game.map.cashSession, true);
			bool muted = GameControl.game.soundControl.mutedSound;
			// Exactly one button of each pair is shown: the "on" button while sound is unmuted,
			// the "off" button while muted.
			toggleSFXOn.gameObject.SetActive(!muted);
			toggleSFXOff.gameObject.SetActive(muted);
			muted = GameControl.game.soundControl.mutedMusic;
			toggleMusicOn.gameObject.SetActive(!muted);
			toggleMusicOff.gameObject.SetActive(muted);
			// Setting isOn raises onValueChanged, which writes the same value back into gameData.
			showIcons.isOn = GameControl.game.gameData.showIcons;
			showNumbers.isOn = GameControl.game.gameData.showNumbers;

			// The sign-in status is read again on each open, because a sign-in or sign-out may
			// have happened elsewhere.
			if (Social.localUser.authenticated) {
				OnSignIn();
			} else {
				OnSignOut();
			}

			gameObject.SetActive(true);
			GameControl.game.soundControl.Play(Sounds.HelpOptions);

		}

		void OnSaveGame()
		{
			GameControl.game.SaveRemote();
			GameControl.game.soundControl.Play(Sounds.GenericYes);
		}

		void OnSignIn()
		{
			GPConnect.gameObject.SetActive(false);
			GPDisconnect.gameObject.SetActive(true);
			GPStatus.text = Social.localUser.userName;
		}

		void OnSignOut()
		{
			GPConnect.gameObject.SetActive(true);
			GPDisconnect.gameObject.SetActive(false);
			GPStatus.text = "Disconnected";
		}

		void OnGPConnect()
		{
			if (!Social.localUser.authenticated) {
				// Authentication completes asynchronously. Only on success does the callback log
				// in on the gameSparks side and switch the buttons, and a failure leaves the panel
				// unchanged.
				Social.localUser.Authenticate((bool success) => {
					if (success) {
						GameControl.game.gameSparks.LoginGooglePlay();
						OnSignIn();
					}
				});
				// The sound plays as soon as the request starts, without waiting for the
				// authentication result.
				GameControl.game.soundControl.Play(Sounds.GenericYes);
			}
		}

		void OnGPDisconnect()
		{
			// Does nothing when no user is signed in.
			if (Social.localUser.authenticated) {
				PlayGamesPlatform.Instance.SignOut();
				OnSignOut();
			}
		}

		void OnConfirm()
		{
			newGameConfirm.gameObject.SetActive(true);
		}

		void OnShowIcons(bool value)
		{
			GameControl.game.gameData.showIcons = value;
		}

		void OnShowNumbers(bool value)
		{
			GameControl.game.gameData.showNumbers = value;
		}

		void OnSFXToggleOn()
		{
			// Passes true and swaps to the "off" button, keeping the button pair in step with the
			// state that Open reads.
			GameControl.game.soundControl.ToggleMuteSFX(true);
			toggleSFXOn.gameObject.SetActive(false);
			toggleSFXOff.gameObject.SetActive(true);
		}

		void OnSFXToggleOff()
		{
			GameControl.game.soundControl.ToggleMuteSFX(false);
			toggleSFXOn.gameObject.SetActive(true);
			toggleSFXOff.gameObject.SetActive(false);
		}

		void OnMusicToggleOn()
		{
			GameControl.game.soundControl.ToggleMuteMusic(true);
			toggleMusicOn.gameObject.SetActive(false);
			toggleMusicOff.gameObject.SetActive(true);
		}

		void OnMusicToggleOff()
		{
			GameControl.game.soundControl.ToggleMuteMusic(false);
			toggleMusicOn.gameObject.SetActive(true);
			toggleMusicOff.gameObject.SetActive(false);
		}

		void OnRateUS()
		{
			Application.OpenURL("market://details?id=com.examplestudio.rvtih");
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void OnContact()
		{
			Application.OpenURL("mailto:info@studio.example?subject=Rocket%20Valley%20Tycoon");
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void OnTwitter()
		{
			Application.OpenURL("https://twitter.com/ExampleStudio");
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void OnFB()
		{
			Application.OpenURL("https://www.facebook.com/examplestudio/");
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void OnNewGame()
		{
			// The confirm is hidden before NewGame runs, and the window is closed after it.
			newGameConfirm.gameObject.SetActive(false);
			GameControl.game.NewGame();
			CloseWindow();
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			gameObject.SetActive(false);
		}
	}
}
