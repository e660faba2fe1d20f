/*
 * Space-map window for switching between planets. Each enabled planet button calls
 * GameControl.ChangeMap and then closes the window. Open enables Mars and Asteroids only when the
 * game already holds a map for that planet, and the deep-space button is always disabled. The
 * animator runs only while the window is open.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.ui.components;
using meldenex.ui;
using meldenex.tasks.task;

namespace meldenex.ui.panels
{
    public class UISpaceMap : UIWindow {
		public Animator animator;
		public UITapButton earth;
		public UITapButton mars;
		public UITapButton asteroids;
		public UITapButton deepspace;

		public Button close;

		void Start()
		{
			close.onClick.AddListener(CloseWindow);
			earth.onClick.AddListener(()=>{
				SetMap(Planet.Earth);
			});
			mars.onClick.AddListener(()=>{
				SetMap(Planet.Mars);
			});
			asteroids.onClick.AddListener(() => {
				SetMap(Planet.Asteroids);
			});
			// Disabled once at Start and never enabled again by this window.
			deepspace.interactable = false;
		}

		private void SetMap(Planet mapArea)
		{
			GameControl.game.ChangeMap(mapArea);
			CloseWindow();
		}

		public void Open()
		{
			OpenWindow();
			animator.enabled = true;
			gameObject.SetActive(true);
			// Availability is read again on each open, so a planet unlocked since the last open
			// becomes selectable.
			mars.interactable = GameControl.game.maps.ContainsKey(Planet.Mars);
			asteroids.interactable = GameControl.game.maps.ContainsKey(Planet.Asteroids);
			GameControl.game.soundControl.Play(Sounds.OpenSpaceMap);
			GameControl.game.SelectNone();
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			gameObject.SetActive(false);
			// Stopping the animator here keeps the hidden map from animating; Open enables it
			// again.
			animator.enabled = false;
		}

	}
}
