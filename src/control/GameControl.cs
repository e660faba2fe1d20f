/*
 * Runs the game session from one persistent scene object: it sets up its helpers once, waits for
 * login, then loads, creates, switches or resets a map for each planet and drives play from a
 * once-per-second tick. Start builds the data objects and starts login, and GameSparksLoggedIn
 * then picks a save-conflict prompt, a local load (completed by MapLoaded and FinishLoading), a
 * server load or NewGame. Update turns frame time into whole-second ticks that advance the map,
 * pay income, autosave and time the zeppelin. Time spent away is replayed through TimeTravel, the
 * warp jump and then TimeTraveled. Most player actions change the shared current map and selected
 * tile, refresh the UI and then save.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.buildings;
using meldenex.industry.transport;
using meldenex.map;
using meldenex.industry.cards;
using meldenex.resources;
using meldenex.serialize;
using meldenex.tasks;
using meldenex.tasks.task;
using meldenex.ui;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.control 
{
	/// <summary>
	/// Only the first instance to finish Start stays alive and becomes the static game reference;
	/// any later instance destroys itself.
	/// </summary>
	public class GameControl : MonoBehaviour 
	{
		/// <summary>
		/// Assigned once in Start. Other code, and this class's own ActivateBooster and
		/// TechSpecialBoost, reach the running game through it.
		/// </summary>
		public static GameControl game = null;
		public HexMap hexMap;
		/// <summary>
		/// The map being played. SetMap and ResetGame assign it and Clear sets it to null, so the
		/// tick in Update relies on _running being false between Clear and the next ResumePlay.
		/// </summary>
		public meldenex.data.location.Map map;
		/// <summary>
		/// Holds one map per planet. An entry may be null until CreateMap fills it. StartLoading
		/// and NewGame replace the whole dictionary with an empty one.
		/// </summary>
		public Dictionary<Planet, meldenex.data.location.Map> maps;
		public meldenex.assets.Values values;
		public WarpControl warp;
		public GameSparksControl gameSparks;
		public UIGameControl uiGame;
		public SoundControl soundControl;
		public GameData gameData;
		public TouchCamera touchCamera;
		public ProductionStats production;
	
		[HideInInspector]
		public TaskControl taskControl;

		[HideInInspector]
		public PlayerCards cards;

		/// <summary>
		/// Blocks a second NewGame call until a delayed call clears it 10 seconds later.
		/// </summary>
		private bool _startingNewGame;
		private Tile _currentTile = null;
		/// <summary>
		/// A reused vector that lets InScreen avoid allocating on every call.
		/// </summary>
		private Vector2 _coordsToScreen;
		/// <summary>
		/// Holds frame time not yet spent on whole-second ticks; the fraction carries over from
		/// frame to frame.
		/// </summary>
		private float _accumulatedDelta = 0f;

		/// <summary>
		/// True only between ResumePlay and the next PausePlay or Clear. While it is false, Update
		/// ticks nothing and cargo icons are not added.
		/// </summary>
		private bool _running = false;
		/// <summary>
		/// Set by OnDetected. Nothing in this class clears it after Start, so once set it stops all
		/// ticking for the rest of the session.
		/// </summary>
		private bool _hack = false;
		/// <summary>
		/// True from Start until the first completed GameSparksLoggedIn, so a later login does not
		/// load the map again.
		/// </summary>
		private bool _loadMap = false;
		/// <summary>
		/// _fanctastic, _cityReward and _modeSlider each limit how often something fires: each is
		/// set when its sound or window plays and is cleared by a delayed call after 5, 20 and 0.5
		/// seconds.
		/// </summary>
		private bool _fanctastic = false;
		private bool _cityReward = false;
		private bool _modeSlider = false;
		
		public Tile currentTile
		{
			get { return _currentTile; }
		}

		/// <summary>
		/// The counters below count one-second ticks: local autosave every 30, remote save every
		/// 600 and a zeppelin check every 60. _zeppelin is the number of zeppelin checks still to
		/// skip.
		/// </summary>
		private int _autoSave = 0;
		private int _autoSaveRemote = 0;
		private int _zeppelinTimer = 0;
		private int _zeppelin = 0;

		/// <summary>
		/// Windows in the order they were opened, with duplicates ignored; Escape acts on the last
		/// entry.
		/// </summary>
		private List<UIWindow> _openWindows;

		private IEnumerator Start () 
		{
			// Setup is delayed to the end of the first frame, so a duplicate instance stays alive
			// until then before it destroys itself.
			yield return new WaitForEndOfFrame();
			if(game == null) //This statement should only be true for the first scene.
			{
				DontDestroyOnLoad (this.gameObject);
				Application.targetFrameRate = 60;
				Application.runInBackground = false;
				//set a static reference to the game
				game = this;
				// Tells the first GameSparksLoggedIn call to choose and load a map.
				_loadMap = true;

				taskControl = new TaskControl();
				taskControl.taskUpdated += OnTaskUpdated;

				StartCoroutine(TrainRouteControl.TryToFindPath());

				touchCamera.tileSelected += OnSelectTile;
				touchCamera.mapMode = false;
				
				gameData = new GameData();

				cards = new PlayerCards();

				production = new ProductionStats();
				
				warp = new WarpControl();
				warp.warpEvent += OnWarp;

				_startingNewGame = false;
				Input.multiTouchEnabled = true;
				gameData.buyAmount = 1;

				_coordsToScreen = new Vector2();

				_openWindows = new List<UIWindow>();

				_hack = false;
				// A detection calls OnDetected, which sets _hack and so stops Update's tick.
				SpeedHackDetector.StartDetection(OnDetected);

				// The map stays hidden behind the welcome screen until the delayed call in
				// ClearWelcome or ChangeMap shows it.
				hexMap.gameObject.SetActive(false);
				uiGame.agreement.Open();
				uiGame.welcome.Open();
				uiGame.rateUs.RateIncrease();

				Debug.Log("StartLoginProcess");
				// Login starts last because GameSparksLoggedIn uses gameData, taskControl, uiGame
				// and the other objects created above.
				gameSparks.platform.Login();
			}
			else 
			{
				if (game != this) 
				{
					Destroy (this.gameObject);    
				}
			}
		}

		private void OnApplicationFocus(bool hasFocus) 
		{

		}

		/// <summary>
		/// Records when the app pauses and, on resume, replays the time away as a time-travel jump
		/// if it was long enough. Shorter absences are not made up, because normal ticks stop while
		/// the app is paused.
		/// </summary>
		private void OnApplicationPause(bool pause) 
		{
			if(gameData == null) {
				return;
			}

			if (pause) 
			{
				// A default DateTime means no pause has been recorded. Otherwise the stored time
				// only moves forward, so a stored time later than the clock is kept.
				if(gameData.lastPauseTime == new System.DateTime())
				{
					gameData.lastPauseTime = System.DateTime.Now;
				}
				else if(gameData.lastPauseTime < System.DateTime.Now)
				{
					gameData.lastPauseTime = System.DateTime.Now;
				}
			} 
			else 
			{
				if(gameData.lastPauseTime != new System.DateTime())
				{
					int timeAway = 0;
					// Fractions of a second are dropped. A negative value, from a clock that is
					// behind the stored time, stays under the threshold and is ignored.
					timeAway = (int)System.DateTime.Now.Subtract(gameData.lastPauseTime).TotalSeconds;
					if(timeAway > GameData.Max_Seconds) 
					{
						timeAway = GameData.Max_Seconds;
					}
					// The jump needs more than 25 minutes away, capped at GameData.Max_Seconds.
					// For example, 40 minutes away gives 2400 seconds, which is over 1500, so
					// TimeTravel(2400) runs; 10 minutes (600 seconds) does nothing.
					if(timeAway > 25 * 60) 
					{
						TimeTravel(timeAway);
					}
				}
			}
		}

		private void Update()
		{
			try
			{
				if(!_running || _hack) {
					return;
				}

				if (Input.GetKeyUp (KeyCode.Escape)) 
				{
					CloseLastOpenWindow();
				}

				_accumulatedDelta += Time.deltaTime;
				// Ticks run once the total passes one second, one tick per whole second. A
				// 3.4-second frame runs three ticks and leaves 0.4; a total of exactly 1.0 waits
				// for the next frame.
				if(_accumulatedDelta > 1f)
				{
					while(_accumulatedDelta >= 1f) {
						_accumulatedDelta--;

						map.TickUpdate();
						map.AddCash(map.moneyPS, true);

						hexMap.TickUpdate();
						uiGame.TickUpdate();

						production.TickUpdate(map);

						_autoSave++;
						// Every 30 ticks the special store is refreshed, negative cash is reset to
						// zero and the map is saved. Save itself skips the write if the last save
						// was 5 seconds ago or less.
						if(_autoSave >= 30) {
							uiGame.UpdateSpecialStore();
							if(map.cash < 0)
							{
								map.cash = 0d;
							}
							Save();
							_autoSave = 0;
						}

						_autoSaveRemote++;
						// Every 600 ticks the game saves to the server and the rating prompt
						// checks whether to show.
						if(_autoSaveRemote >= 600){
							SaveRemote();
							_autoSaveRemote = 0;
							uiGame.rateUs.Check();
						}

						// The double-production boost counts down one second per tick, and its
						// indicator is hidden on the tick it runs out.
						if(gameData.tvBoost) {
							gameData.DecreaseTVBoost(1);
							if(!gameData.tvBoost){
								uiGame.ShowBoost(false);
							}
						}

						_zeppelinTimer++;
						// Every 60 ticks the zeppelin is shown if no skips remain; otherwise one
						// skip is used up. After DropCrate sets 2 or 3 skips, the zeppelin
						// reappears after that many further checks.
						if(_zeppelinTimer == 60) {
							if(_zeppelin <= 0) {
								hexMap.ShowZeppelin();
							} else {
								_zeppelin--;
							}
							_zeppelinTimer = 0;
							uiGame.bottomIconAnimations.AnimateRandom();
						}
					}
				}
			}
			catch( System.Exception e )
			{
				this.gameSparks.LogError( e.Message, e.StackTrace );
			}
		}

		/// <summary>
		/// Called after login. It resets the tick counters and, on the first login only, decides
		/// where the game comes from: a conflict prompt, the local save, the server save or a
		/// brand-new game.
		/// </summary>
		public void GameSparksLoggedIn()
		{
			_autoSave = 0;
			_autoSaveRemote = 0;
			_zeppelinTimer = 0;

			Debug.Log("Logged in");
			try
			{
				if(_loadMap) {
					if(SaveDataManager.hasSaved) {
						try {
							// Reads the play time stored in prefs; if the key is missing, the
							// current session's play seconds are used instead.
							long localTime = ObscuredPrefs.GetLong("sts", gameData.PlaySeconds());
							// A server save more than 300 seconds of play ahead of the local one
							// opens the conflict dialog. This return skips resetting _loadMap, so
							// a later login tries again. For example, local 1000 and server 1400
							// gives a gap of 400, so the dialog shows; server 1200 gives 200, so
							// the local load runs.
							if(gameSparks.playTime >= localTime && gameSparks.playTime - localTime > 300) {
								uiGame.welcome.ShowConflict(Formater.FormatTime(localTime), Formater.FormatTime(gameSparks.playTime));
								return;
							}
						} catch(System.Exception e) {
							gameSparks.LogError( e.Message, e.StackTrace );
						}

						StartLoading();
					} else {
						// With no local save, a positive server play time means a game exists on
						// the server to load; otherwise a new game starts.
						if(gameSparks.playTime > 0) {
							gameSparks.LoadServerGame();
						} else {
							NewGame();
						}
					}
					
				}
			}
			catch( System.Exception e )
			{
				gameSparks.LogError( e.Message, e.StackTrace );
				uiGame.ShowAlert("Error loading map!");
			}

			_loadMap = false;
		}

		/// <summary>
		/// Clears the current state and starts a fresh map dictionary. It then either starts the
		/// local load as a coroutine or parses an imported save string at once. Errors are logged,
		/// not rethrown.
		/// </summary>
		public void StartLoading(string importStr = null)
		{
			Clear();
			try {
				maps = new Dictionary<Planet, meldenex.data.location.Map>();
				if(importStr == null) {
					StartCoroutine(SaveDataManager.LoadLocal());
				} else {
					SaveDataManager.LoadFromStringFull(importStr);
				}
			} catch(System.Exception e) {
				gameSparks.LogError( e.Message, e.StackTrace );
			}
		}

		/// <summary>
		/// Makes the saved current planet the active map, pushes a full server save when
		/// gameData.FullSave() asks for one, and then finishes loading.
		/// </summary>
		public void MapLoaded() 
		{
			try 
			{
				SetMap(gameData.currentMap);

				if(gameData.FullSave()) {
					StartCoroutine(SaveDataManager.SaveGameRemoteFull());
				}

				FinishLoading();
			} catch(System.Exception e) {
				gameSparks.LogError( e.Message, e.StackTrace );
			}
		}

		/// <summary>
		/// Rebuilds the map view, re-adds the train visuals and logs the offline time. It then
		/// either resumes play or, after more than 25 minutes offline, schedules a time-travel
		/// jump.
		/// </summary>
		public void FinishLoading()
		{
			hexMap.clouds = 0;
			HexTile.Loading = true;
			RefreshMap();

			// Seconds since the map was last saved, capped at GameData.Max_Seconds. The same value
			// goes into the LoadGame event and into the time-travel decision.
			int seconds = map.LastSaveSeconds();
			if(seconds > GameData.Max_Seconds) {
				seconds = GameData.Max_Seconds;
			}

			if(gameData.tvBoost) {
				uiGame.ShowBoost(true);
			}

			uiGame.buyAmount.OnChange(true);
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["seconds"] = seconds;
			gameSparks.LogEvent("LoadGame", data);
			UpdateNewTech();

			// Each train in the map data gets its visual on hexMap, added from the last train to
			// the first.
			for(int i = map.trains.Count - 1; i >= 0; i--) 
			{
				AddMapTrain(map.trains[i]);
			}

			// The jump waits one second, and play stays paused until TimeTraveled resumes it and
			// loads the current task. Without a jump, play resumes and the task loads here.
			if(seconds > 25 * 60) {
				DOVirtual.DelayedCall(1f, () => TimeTravel(seconds));
			} else {
				ResumePlay();
				LoadCurrentTask();
			}

			soundControl.PlayMusic();
			ClearWelcome();

			gameSparks.CheckDailyReward();
			gameSparks.UpdatePlayer();
		}

		/// <summary>
		/// Writes the local save if forced or if more than 5 seconds have passed since the map's
		/// last save. Requires map to be set.
		/// </summary>
		public void Save(bool force = false)
		{
			if(force ||  map.LastSaveSeconds() > 5 ) {
				SaveDataManager.SaveMap();
			}
		}

		public void SaveRemote()
		{
			gameData.OfferReset();
			SaveDataManager.SaveGameRemote();
		}

		public void OnSaveRemote(string message) 
		{
			uiGame.options.LastSaveLabel.text = message;
		}

		public void LoadResource() 
		{
		}

		public void LoadUserID() 
		{
		}

		/// <summary>
		/// Starts a fresh game on Earth at tutorial step 1. It clears everything and builds a new
		/// Earth map, then saves it both locally and as a full server copy keyed by the planet's
		/// integer value.
		/// </summary>
		public void NewGame() 
		{
			if(_startingNewGame) 
			{
				return;
			}
			_startingNewGame = true;

			// The old task is deactivated before Clear, while it still refers to the old game.
			if(taskControl.currentTask != null) 
			{
				taskControl.currentTask.Deactivate();
			}
			
			Clear();
			maps = new Dictionary<Planet, meldenex.data.location.Map>();
			gameData.currentMap = Planet.Earth;
			gameData.maxMap = Planet.Earth;

			gameData.tutorialStep = 1;
			taskControl.tutorialSteps.SetTaskIndex(gameData.tutorialStep);

			// An Earth entry exists but holds null, so CreateMap builds a new map for it.
			maps[gameData.currentMap] = null;
			CreateMapAndInit(gameData.currentMap);
			SetMap(gameData.currentMap);			
			RefreshMap();
			ResumePlay();
			SaveDataManager.SaveMap();
			SaveDataManager.SaveMapRemoteFull(maps[gameData.currentMap], ((int)gameData.currentMap).ToString());
			LoadCurrentTask();
			ClearWelcome();
			uiGame.bottomIconAnimations.StopPlaying();

			DOVirtual.DelayedCall(10f, () => _startingNewGame = false);
		}

		/// <summary>
		/// Every caller here first makes sure the planet has no map, so InitMap runs on a newly
		/// built map. CreateMap would return an existing map unchanged.
		/// </summary>
		public void CreateMapAndInit(Planet planet)
		{
			meldenex.data.location.Map newMap = CreateMap(planet);
			if(newMap != null)
			{
				newMap.InitMap();
			}
		}

		/// <summary>
		/// Returns the planet's map, building one if the entry is missing or null. The asteroid
		/// planet gets an AsteroidMap and every other planet an AreasMap, each seeded with a random
		/// integer from 0 to 10000000.
		/// </summary>
		public meldenex.data.location.Map CreateMap(Planet planet) 
		{
			meldenex.data.location.Map newMap = null;
			if(!maps.ContainsKey(planet) || maps[planet] == null) 
			{
				switch(planet) 
				{
					case Planet.Asteroids:
						newMap = new AsteroidMap((int)(UnityEngine.Random.value * 10000000), planet);
						break;

					default:
						newMap = new AreasMap((int)(UnityEngine.Random.value * 10000000), planet);
						break;
				}

				maps[planet] = newMap;
			}
			if(newMap == null) 
			{
				newMap = maps[planet];
			}

			return newMap;
		}

		/// <summary>
		/// Makes the planet's map current. The planet must already have a map in maps. It applies
		/// that map's values and sets the planet's special-cash display and the static Metropolis
		/// key levels; a planet with no case here keeps the previous key levels.
		/// </summary>
		public void SetMap(Planet planet, bool graphics = true)
		{
			this.map = maps[planet];
			values.SetValues(this.map.mapValues, graphics);

			uiGame.controls.SetCreate(planet);

			switch(planet) 
			{
				case Planet.Earth:
					uiGame.SpecialCashContainer.SetActive(false);
					Metropolis.KeyLevel1 = 10;
					Metropolis.KeyLevel2 = 25;
					break;

				case Planet.Mars:
					uiGame.SpecialCashContainer.SetActive(true);
					uiGame.SpecialCash.text = this.map.specialCash.FormatNumber();
					Metropolis.KeyLevel1 = 10;
					Metropolis.KeyLevel2 = 25;
					break;

				case Planet.Asteroids:
					uiGame.SpecialCashContainer.SetActive(true);
					uiGame.SpecialCash.text = this.map.specialCash.FormatNumber();
					Metropolis.KeyLevel1 = 25;
					Metropolis.KeyLevel2 = 70;
					break;
			}

			// Unlocks are worked out again from the map's tech level before the building list is
			// refreshed from them.
			this.map.mapValues.UpdateUnlocked(this.map.techLevel);
			uiGame.buildingList.UpdateBuildingResourceType(this.map.mapValues.unlockedResources, this.map.mapValues.rawMaterials);
		}

		/// <summary>
		/// Switches to another planet's map. Choosing the planet already shown does nothing. The
		/// view is torn down at once, the welcome screen covers it, and loading finishes in a
		/// delayed call 5 seconds later.
		/// </summary>
		public void ChangeMap(Planet mapArea)
		{
			try 
			{
				if(gameData.currentMap == mapArea)
				{
					return;
				}

				// Completes every running tween before killing it, so pending delayed calls, such
				// as the resets of the debounce flags, do not linger across the switch.
				DOTween.KillAll(true);

				// STATIC
				gameData.currentMap = mapArea;
				_currentTile = null;
				hexMap.Clear();
				hexMap.SetSelected(null);
				SelectNone();

				// The outgoing map still sits in map here. It is stamped with the current time and
				// marked as changed so its save records when the player left it.
				if(map != null) 
				{
					map.lastTimeStamp = System.DateTime.Now;
					map.staticChanged = true;
					map.DataChanged(SerializeType.Static);
				}

				SetMap(mapArea);
				SaveDataManager.SaveMap();
				uiGame.bottomIconAnimations.StopPlaying();
				uiGame.welcome.Open();
				touchCamera.MoveCameraTo(new Vector3(), true);
				touchCamera.ResetZoom();
				hexMap.gameObject.SetActive(false);
			}
			catch( System.Exception e )
			{
				this.gameSparks.LogError( e.Message, e.StackTrace );
			}

			// This delayed call runs even if the switch above threw. It finishes loading the new
			// map, shows it and plays the planet's sound.
			DOVirtual.DelayedCall(5f, () =>
			{
				try
				{
					FinishLoading();
					uiGame.welcome.Close();
					hexMap.gameObject.SetActive(true);

					switch(map.planet) 
					{
						case Planet.Earth:
							soundControl.Play(Sounds.MapMars);
							break;
					case Planet.Mars:
							soundControl.Play(Sounds.MapMars);
							break;
					case Planet.Asteroids:
							soundControl.Play(Sounds.MapSpaceStation);
							break;
					}
				}
				catch( System.Exception e )
				{
					this.gameSparks.LogError( e.Message, e.StackTrace );
				}
			});

			gameData.DataChanged(SerializeType.Static);
		}

		/// <summary>
		/// Restarts the current planet's map from scratch. Special cash, boost levels and the reset
		/// count carry over, and tech points are paid for the session's cash. The new map is
		/// rebuilt, saved, logged and marked changed.
		/// </summary>
		public void ResetGame()
		{
			int resets = map.resets;
			// Tech points are the session cash divided by the per-point cost and rounded up. For
			// example, 2500 divided by 1000 is 2.5, which becomes 3.
			double techPoints = System.Math.Ceiling( (double)(map.cashSession / map.mapValues.TechGoldCost) );
			double cashSession = map.cashSession;
			double specialCash = map.specialCash;
			int level = map.boostLevels;

			uiGame.techReward.Open(techPoints.FormatNumber());

			// STATIC
			Clear();
			maps[gameData.currentMap] = null;
			CreateMapAndInit(gameData.currentMap);

			map = maps[gameData.currentMap];
			map.specialCash = specialCash;
			// The new map's special limit is set to the old map's session cash.
			map.lastSpecialLimit = cashSession;
			map.techPoints = map.techPoints + techPoints;
			map.resets = resets + 1;
			map.boostLevels = level;
			map.UpdateBoost();
			uiGame.TasksControl.SetActive(false);
			map.mapValues.UpdateUnlocked(map.techLevel);
			uiGame.buildingList.UpdateBuildingResourceType(this.map.mapValues.unlockedResources, this.map.mapValues.rawMaterials);

			uiGame.techTree.SelectFirstTab();
			RefreshMap();
			ResumePlay();
			
			SaveDataManager.SaveMap();

			Dictionary<string, object> data = new Dictionary<string, object>();
			data["mapArea"] = gameData.currentMap;
			data["resets"] = map.resets;
			data["techPoints"] = map.techPoints;
			gameSparks.LogEvent("Reset Game", data);

			map.staticChanged = true;
			map.DataChanged(SerializeType.Static);
			map.DataChanged(SerializeType.Dynamic);
			soundControl.Play(Sounds.ResetMap);
			production.UpdateAll(map);
		}

		/// <summary>
		/// Pays tech points from current cash without rebuilding the map, adds a key, counts a
		/// reset and forces a save. For example, cash 4200 with a cost of 1000 gives 4.2, rounded
		/// up to 5 points.
		/// </summary>
		public void ResetKeepGame()
		{
			double techPoints = System.Math.Ceiling( (double)(map.cash / map.mapValues.TechGoldCost) );
			uiGame.techReward.Open(techPoints.FormatNumber());
			map.techPoints = map.techPoints + techPoints;
			AddKey();
			map.resets++;
			Save(true);

			Dictionary<string, object> data = new Dictionary<string, object>();
			data["mapArea"] = gameData.currentMap;
			data["resets"] = map.resets;
			data["techPoints"] = map.techPoints;
			gameSparks.LogEvent("Reset Game Keep", data);
			map.staticChanged = true;
			map.DataChanged(SerializeType.Static);
			map.DataChanged(SerializeType.Dynamic);
			soundControl.Play(Sounds.ResetMap);
			SelectNone();
		}
		
		/// <summary>
		/// Launches all rockets at most once per day. Each rocket pays special cash on the next
		/// planet, scaled by the pad's boost, creating that planet's map and raising maxMap if
		/// needed; on the asteroid map each rocket gives 122 tech points instead.
		/// </summary>
		public void LaunchRockets(LaunchPad launchPad) 
		{
			// TimeSpan.Days counts whole days only, so 23 hours 59 minutes since the last launch
			// counts as 0 and nothing happens.
			if((System.DateTime.Now - launchPad.lastLaunch).Days >= 1){
				long launchRockets = launchPad.rockets;
				
				if(launchRockets > 0) 
				{
					launchPad.rockets = 0;
					launchPad.SetLaunchDate();

					switch (map.planet) {
						case Planet.Earth:
							if(!maps.ContainsKey(Planet.Mars))
							{
								CreateMapAndInit(Planet.Mars);
							}
							maps[Planet.Mars].specialCash += launchRockets * map.mapValues.SpecialCashPerRocket * launchPad.launchBoost;
							gameData.maxMap = Planet.Mars;
							soundControl.Play(Sounds.LaunchMars);
							break;

						case Planet.Mars:
							if(!maps.ContainsKey(Planet.Asteroids))
							{
								CreateMapAndInit(Planet.Asteroids);
							}
							maps[Planet.Asteroids].specialCash += launchRockets * map.mapValues.SpecialCashPerRocket * launchPad.launchBoost;
							gameData.maxMap = Planet.Asteroids;
							soundControl.Play(Sounds.LaunchSpaceStation);
							break;

						case Planet.Asteroids:
							map.techPoints = map.techPoints + launchRockets * 122;
							soundControl.Play(Sounds.LaunchSpaceStation);
							break;
					}

					// Saves the map stored for maxMap, then forces a save of the current map.
					SaveDataManager.SaveMap(maps[gameData.maxMap]);
					Save(true);
					SelectNone();
				}
			}
		}

		public void ShowDailyReward(int daysInARow)
		{
			uiGame.dailyReward.ShowDailyReward(daysInARow);
			soundControl.Play(Sounds.CityLevelUp);
		}

		public void OpenWindow(UIWindow window)
		{
			if(!_openWindows.Contains(window)) 
			{
				_openWindows.Add(window);
			}
		}

		public void CloseWindow(UIWindow window)
		{
			if(_openWindows.Contains(window)) 
			{
				_openWindows.Remove(window);
			}
		}

		/// <summary>
		/// Asks the most recently added window to close itself; the list is not changed here.
		/// </summary>
		public void CloseLastOpenWindow()
		{
			if(_openWindows.Count > 0) 
			{
				_openWindows[_openWindows.Count - 1].CloseWindow();
			}
		}

		/// <summary>
		/// Redraws the whole map and refreshes the tiles, UI, store, production stats and key
		/// count. The city-upgrade popup is hidden now and again one second later.
		/// </summary>
		public void RefreshMap()
		{
			hexMap.UpdateMap(map);
			hexMap.cityUpgrade.Hide();
			map.UpdateTiles();
			hexMap.TickUpdate();
			uiGame.TickUpdate();
			uiGame.UpdateSpecialStore();
			production.UpdateAll(map);
			uiGame.KeysAmount.text =  map.keys.ToString();
			DOVirtual.DelayedCall(1f, ()=> 
			{
				hexMap.cityUpgrade.Hide();
			});
			uiGame.bottomIconAnimations.StopPlaying();
		}

		public void AddKey()
		{
			map.AddKey();
			uiGame.KeysAmount.text = map.keys.ToString();
			uiGame.keyReward.Show();
			soundControl.Play(Sounds.GenericBeep);
		}
		
		/// <summary>
		/// Tasks run only on Earth. The task bar stays hidden on other planets, when there is no
		/// task, and for tutorial tasks.
		/// </summary>
		public void LoadCurrentTask() 
		{
			if(gameData.currentMap == Planet.Earth) 
			{
				taskControl.LoadCurrentTask();
				if(taskControl.currentTask != null) 
				{
					uiGame.tasks.OpenWindow();
					uiGame.TasksControl.SetActive(taskControl.currentTask.type != TaskType.Tutorial);
				}
				else 
				{
					uiGame.TasksControl.SetActive(false);
				}
			} 
			else 
			{
				uiGame.TasksControl.SetActive(false);
			}
		}

		public void NextTask() 
		{
			taskControl.NextTask();
			if(taskControl.currentTask != null) 
			{
				uiGame.tasks.OpenWindow();
			}
		}

		public void DropCrate()
		{
			// Range with integer bounds excludes the upper bound, so the next 2 or 3 zeppelin
			// checks are skipped.
			_zeppelin = UnityEngine.Random.Range(2, 4);
			hexMap.zeppelin.Hide();
			uiGame.taskOverlays.ZeppelinCrate.Show();
		}

		public void ZeppelinReward()
		{
			// Pays 4% of session cash; for example, 1,000,000 session cash pays 40,000.
			double reward = map.cashSession * 0.04f;
			map.AddCash(reward, true);
			string rewardStr = reward.FormatNumber(true);
			uiGame.zeppelinReward.Open(rewardStr);

			SelectNone();
		}

		/// <summary>
		/// Spends tech points on one special purchase, scaled by the buy amount. Zero or negative
		/// buy amounts count as 1 here. The sound plays even when the player cannot afford the
		/// purchase and nothing is bought.
		/// </summary>
		public void TechSpecialBoost(TechSpecialType type) 
		{
			soundControl.Play(Sounds.SpecialTechBuy);
			double cost;
			int amount = Mathf.Max(1, gameData.buyAmount);

			switch(type)
			{
				case TechSpecialType.Boost:
					cost = values.GetTechGoldExchange(amount, map.boostLevels);
					if(map.techPoints >= cost)
					{
						map.techPoints = map.techPoints - cost;
						map.boostLevels += amount;
						map.UpdateBoost();
					}
					break;

				case TechSpecialType.Gold:
					cost = values.TechBuyGoldExhange * amount;
					if(map.techPoints >= cost)
					{
						map.techPoints = map.techPoints - cost;
						map.AddCash(map.mapValues.TechGoldValue * amount);
					}
					break;
				case TechSpecialType.Key:
					// The key price depends on how many areas are unlocked plus how many keys are
					// held.
					cost = values.GetKeyBaseCost(game.map.unlockedAreas + game.map.keys);
					if(map.techPoints >= cost)
					{
						map.techPoints -= cost;
						AddKey();
					}
					break;
					
				case TechSpecialType.Colonists:
					cost = values.TechColonistsCost;
					if(map.techPoints >= cost)
					{
						map.techPoints -= cost;
						map.specialCash += values.TechColonistsAmount;
					}
					break;
			}
		}

		public void PlayFantastic() 
		{
			if(!_fanctastic) {
				soundControl.Play(Sounds.Fantastic);
				_fanctastic = true;
				DOVirtual.DelayedCall(5f, () => _fanctastic = false);
			}
		}

		/// <summary>
		/// Handles a finished task. A map task pays its first reward in gold or crystals and then
		/// moves on. A metropolis task pays cash and XP, raises friendliness and loads that city's
		/// next task. Any other task simply moves on. A save is then attempted.
		/// </summary>
		private void OnTaskUpdated(TaskBase task)
		{
			switch(task.type) 
			{
				case TaskType.Map:
					if(task.hasReward)
					{
						TaskEntry reward = task.rewards[0];
						switch(reward.rewardType)
						{
							case TaskRewardType.Gold:
								map.AddCash(reward.amount);
								break;
							case TaskRewardType.TimeCrystal:
								gameData.crystals += (int)reward.amount;
								break;
						}
					}
					NextTask();
					break;
				case TaskType.Metropolis:
					MetropolisTask metroTask = task as MetropolisTask;
					double rewardCash = metroTask.cashReward;
					map.AddCash(metroTask.cashReward);
					metroTask.metropolis.AddXP(metroTask.xpReward);
					metroTask.metropolis.IncreaseFriendliness();
					metroTask.metropolis.LoadTask(true);
					// The city reward window opens at most once in 20 seconds; the reward itself
					// is paid every time.
					if(!_cityReward) {
						uiGame.cityReward.Open(rewardCash, metroTask);
						_cityReward = true;
						DOVirtual.DelayedCall(20f, () => _cityReward = false);
					}
					break;
					default:
						NextTask();
						break;
			}

			Save();
		}

		/// <summary>
		/// Pays a fixed cash amount. If the current task is a passenger-transfer map task, it is
		/// completed.
		/// </summary>
		public void PassengerDelivered(Metropolis metropolis) 
		{
			map.AddCash(100000000000d);
			if(taskControl.currentTask is MapTask && (taskControl.currentTask as MapTask).taskMapType == MapTaskType.PassengerTransfer) {
				(taskControl.currentTask as MapTask).Complete();
			}
		}

		/// <summary>
		/// Shows the time-travel screen, pauses play and starts the warp. When the warp completes,
		/// OnWarp calls TimeTraveled.
		/// </summary>
		public void TimeTravel(int seconds)
		{
			uiGame.timeTravel.gameObject.SetActive(true);
			PausePlay();
			warp.Jump(seconds);
		}

		public void ReduceTimeBuildings(int seconds)
		{
			for(int i = map.launchBuildings.Count - 1; i >= 0; i--) 
			{
				map.launchBuildings[i].ReduceLaunchTime(seconds);
			}
		}
		
		/// <summary>
		/// Applies the warp result: it pays the earned cash, redraws the map, resumes play and
		/// shortens the production boost by the jumped seconds. The summary shows only for jumps
		/// over 60 seconds, and then the task loads and a forced save runs.
		/// </summary>
		public void TimeTraveled()
		{
			map.AddCash(warp.earnedCash, true);
			RefreshMap();
			ResumePlay();
			if(gameData.tvBoost) {
				gameData.DecreaseTVBoost(warp.seconds);
				if(!gameData.tvBoost) {
					uiGame.ShowBoost(false);
				}
			}
			if(warp.seconds > 60) {
				uiGame.PlayResumed(warp.seconds, warp.earnedCash);
			}

			LoadCurrentTask();
			Save(true);
		}
		
		/// <summary>
		/// The tech-point cost depends on both the number of levels bought and the city's current
		/// boost level.
		/// </summary>
		public void BoostMetropolis(Metropolis metropolis) 
		{
			double techPoints = map.techPoints;
			double cost = values.GetTechCost(GetBuyAmount(metropolis.techBoost), metropolis.techBoost);
			if(techPoints >= cost) 
			{
				map.techPoints = map.techPoints - cost;
				metropolis.IncreaseTechBoost(GetBuyAmount(metropolis.techBoost));
				soundControl.Play(Sounds.BoostCoins);
			}
		}

		/// <summary>
		/// A positive buy amount is a fixed number of levels. Zero or a negative amount is a
		/// multiplier of the current level: buy amount -2 at level 15 gives 30, and 0 gives 0.
		/// </summary>
		public int GetBuyAmount(int level)
		{
			if(gameData.buyAmount > 0)
			{
				return gameData.buyAmount;
			}
			else
			{
				return level * (gameData.buyAmount * -1);
			}
		}

		public void ResumePlay() 
		{
			_running = true;
			touchCamera.mapMode = true;
			gameData.OfferReset();
		}

		/// <summary>
		/// Paid boosters go to the store purchase. ChangeTile first opens its help window, and
		/// ChangeTileType later starts that purchase. Any other type does nothing.
		/// </summary>
		public void BuyBooster(BoosterType booster) 
		{
			switch(booster) 
			{
				case BoosterType.TimeCrystals2:
				case BoosterType.TimeCrystals24:
				case BoosterType.DoubleProduction4:
				case BoosterType.DoubleProduction24:
				case BoosterType.ResetKeep:
				case BoosterType.InstaReplenish:
				case BoosterType.Coins1:
				case BoosterType.Coins2:
				case BoosterType.Coins3:
				case BoosterType.InstaUpgrade:
				case BoosterType.ProductionBoost:
					gameSparks.BuyItem(booster);
					break;
				case BoosterType.ChangeTile:
					SelectNone();
					uiGame.changeResourceHelp.Open();
					break;
			}
		}

		/// <summary>
		/// Grants a booster after purchase. Each case adds its effect, opens a confirmation where
		/// used and plays a sound. Types with no case here, such as InstaReplenish, only close the
		/// store, log the event and force a save.
		/// </summary>
		public void ActivateBooster(BoosterType booster) 
		{
			game.uiGame.store.gameObject.SetActive(false);
			double coins;
			gameSparks.LogEvent("Booster", new Dictionary<string, object>{{"Name", booster.ToString()}});
			switch(booster) 
			{
				case BoosterType.TimeCrystals2:
					gameData.crystals += 2;
					uiGame.succesfulPurchase.Open(booster, "+2 Time Crystals!");
					soundControl.Play(Sounds.BuyCrystal);
					game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.TimeMachine, 2, 10f);
					break;
				case BoosterType.TimeCrystals24:
					gameData.crystals += 24;
					uiGame.succesfulPurchase.Open(booster, "+24 Time Crystals!");
					soundControl.Play(Sounds.BuyCrystal);
					game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.TimeMachine, 2, 10f);
					break;
				case BoosterType.DoubleProduction4:
					gameData.AddTVBoost(14440d);
					uiGame.ShowBoost(true);
					uiGame.succesfulPurchase.Open(booster, "Double production for 4 Hours!");
					soundControl.Play(Sounds.BuyBoosters);
					break;
				case BoosterType.DoubleProduction24:
					gameData.AddTVBoost(86640d);
					uiGame.ShowBoost(true);
					uiGame.succesfulPurchase.Open(booster, "Double production for 24 Hours!");
					soundControl.Play(Sounds.BuyBoosters);
					break;
				case BoosterType.ChangeTile:
					// Needs a selected tile; the chosen resource replaces the tile's base type,
					// and the area is marked so its tiles are saved.
					_currentTile.SetBaseResourceType(uiGame.changeResource.selectedType);
					_currentTile.OnTileUpdate();
					UpdateTile();
					uiGame.succesfulPurchase.Open(booster, "Changed tile to " + TypeUtil.GetTypeString(uiGame.changeResource.selectedType.ToString()) + "!");
					_currentTile.area.tilesChanged = true;
					soundControl.Play(Sounds.BuyBoosters);
					break;
				case BoosterType.ResetKeep:
					ResetKeepGame();
					uiGame.succesfulPurchase.Open(booster, "Map resetted, enjoy your Tech Points!");
					soundControl.Play(Sounds.BuyBoosters);
					break;
				case BoosterType.InstaUpgrade:
					if(currentTile != null && currentTile.hasBuilding) 
					{
						if(currentTile.building.type == BuildingType.Metropolis) 
						{
							(currentTile.building as Metropolis).EndUpgrade();
						}
						uiGame.ShowAlert("City Upgrated!");
					}
					break;
				case BoosterType.Coins1:
					// Coin packs pay a multiple of session cash; for example, Coins1 with 10,000
					// session cash pays 500,000.
					coins = map.cashSession * 50;
					map.AddCash(coins);
					uiGame.succesfulPurchase.Open(booster, coins.FormatNumber(true) + " Coins!");
					soundControl.Play(Sounds.BuyCoins);
					break;
				case BoosterType.Coins2:
					coins = map.cashSession * 700;
					map.AddCash(coins);
					uiGame.succesfulPurchase.Open(booster, coins.FormatNumber(true) + " Coins!");
					soundControl.Play(Sounds.BuyCoins);
					break;
				case BoosterType.Coins3:
					coins = map.cashSession * 2000;
					map.AddCash(coins);
					uiGame.succesfulPurchase.Open(booster, coins.FormatNumber(true) + " Coins!");
					soundControl.Play(Sounds.BuyCoins);
					break;
				case BoosterType.SpecialPack1:
					coins = map.cashSession * 234;
					map.AddCash(coins);
					gameData.crystals += 4;
					uiGame.succesfulPurchase.Open(booster, coins.FormatNumber(true));
					soundControl.Play(Sounds.BuyPacks);
					game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.TimeMachine, 2, 10f);
					break;
				case BoosterType.SpecialPack2:
					coins = map.cashSession * 645;
					map.AddCash(coins);
					gameData.crystals += 8;
					uiGame.succesfulPurchase.Open(booster, coins.FormatNumber(true));
					soundControl.Play(Sounds.BuyPacks);
					game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.TimeMachine, 2, 10f);
					break;
				case BoosterType.StarterPack:
					coins = map.cashSession * 125;
					map.AddCash(coins);
					uiGame.succesfulPurchase.Open(booster, coins.FormatNumber(true));
					soundControl.Play(Sounds.BuyPacks);
					break;
				case BoosterType.TimeCrystal:
					gameData.crystals++;
					soundControl.Play(Sounds.BuyCrystal);
					game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.TimeMachine, 2, 10f);
					break;
				case BoosterType.CoinsAssist:
					coins = map.cashSession * 0.07f;
					map.AddCash(coins);
					soundControl.Play(Sounds.BuyCoins);
					break;
				case BoosterType.AndroidBeta:
					gameData.crystals +=  24;
					uiGame.succesfulPurchase.Open(booster, string.Empty);
					soundControl.Play(Sounds.BuyRocketCola);
					break;
			}

			Save(true);
		}

		public void ChangeTileType()
		{
			gameSparks.BuyItem(BoosterType.ChangeTile);
		}

		/// <summary>
		/// Builds on the selected tile once the cost is paid. With too little cash it returns
		/// silently with no sound and no save. Costs mostly grow with the number of buildings of
		/// the same kind already on the map.
		/// </summary>
		public void Create(BuildingType buildingType, ResourceType type = ResourceType.NULL)
		{
			Building newBuilding = null;
			switch (buildingType) 
			{
				case BuildingType.Extractor:
					double buildingCost;
					int extractors = 0;
					// Counts existing extractors of the tile's resource. With two already built,
					// the cost is taken for the third.
					for(int i = map.extractorsBuildings.Count - 1; i >= 0; i--) 
					{
						if(map.extractorsBuildings[i].resource.type == _currentTile.resourceType) {
							extractors ++;
						}
					}
					buildingCost = values.GetExtractorBaseCost(map.mapValues.techValues.resources[currentTile.resourceType].baseCost, extractors + 1);
					if(buildingCost > map.cash) 
					{
						return;
					}
					
					map.cash -= buildingCost;
					// An extractor always produces the tile's resource, whatever type was passed
					// in.
					type = _currentTile.resourceType;
					newBuilding = new ExtractorBuilding(_currentTile, map.mapValues.techValues.resources[type]);
					soundControl.Play(Sounds.CreateBuilding);
					break;
				case BuildingType.Factory:
					Resource factoryResource = map.mapValues.techValues.resources[type];
					buildingCost = factoryResource.baseCost;
					if(buildingCost > map.cash) 
					{
						return;
					}
					
					map.cash -= buildingCost;
					newBuilding = new FactoryBuilding(_currentTile, factoryResource);
					soundControl.Play(Sounds.CreateBuilding);
					break;
				case BuildingType.Station:
					buildingCost = values.GetStationBaseCost(map.trainStations.Count);
					if(buildingCost > map.cash) 
					{
						return;
					}
					
					map.cash -= buildingCost;
					newBuilding = new TrainStation(_currentTile);
					soundControl.Play(Sounds.CreateTracks);
					break;
				case BuildingType.Tracks:
					buildingCost = values.GetTracksBaseCost(map.trainTracks.Count);
					if(buildingCost > map.cash) 
					{
						return;
					}
					
					map.cash -= buildingCost;
					newBuilding = new TrainTracks(_currentTile);
					soundControl.Play(Sounds.CreateTracks);
					break;
				case BuildingType.LaunchPad:
					buildingCost = values.GetLaunchPadBaseCost(map.launchBuildings.Count);
					if(buildingCost > map.cash) 
					{
						return;
					}
					
					map.cash -= buildingCost;
					newBuilding = new LaunchPad(_currentTile);
					soundControl.Play(Sounds.CreateBuilding);
					break;
				case BuildingType.Warehouse:
					buildingCost = values.GetWarehouseBaseCost(map.warehouseBuildings.Count);
					if(buildingCost > map.cash) 
					{
						return;
					}
					
					map.cash -= buildingCost;
					newBuilding = new Warehouse(_currentTile);
					soundControl.Play(Sounds.CreateBuilding);
					break;
				// Needs the asteroid map and an asteroid tile. The tile is selected again to
				// refresh its panel, and the method returns before AddBuilding.
				case BuildingType.SpaceFrame:
					(map as AsteroidMap).CreateSpaceFrame(_currentTile as AsteroidTile);
					Tile selectedTile = _currentTile;
					SelectNone();
					OnSelectTile(selectedTile);
					Save();
					soundControl.Play(Sounds.CreateTracks);
					return;
			}

			AddBuilding(newBuilding, type);
			Save();
			production.UpdateType(map, type);
		}

		public void PausePlay() 
		{
			_running = false;
			touchCamera.mapMode = false;
		}

		/// <summary>
		/// The two modes swap which handler gets tile taps: normal selection or mass delete.
		/// </summary>
		public void TileSelectMode() 
		{
			touchCamera.tileSelected += OnSelectTile;
			touchCamera.tileSelected -= OnDeleteTile;
			_currentTile = null;
		}
		
		public void DeleteSelectMode() 
		{
			touchCamera.tileSelected -= OnSelectTile;
			touchCamera.tileSelected += OnDeleteTile;
		}

		public void SelectNone() 
		{
			_currentTile = null;
			uiGame.UpdateTile(_currentTile);
		}

		/// <summary>
		/// Selecting the tile that is already selected does nothing. Otherwise the tile must not be
		/// null; its building's values are refreshed before the panel, highlight and sound update.
		/// </summary>
		public void OnSelectTile(Tile tile) 
		{
			if(_currentTile != tile) 
			{
				uiGame.ClearTile();
				_currentTile = tile;
				if(_currentTile.building != null) 
				{
					_currentTile.building.UpdateValues();
				}
				UpdateTile();
				uiGame.TickUpdate();
				hexMap.SetSelected(tile);
				soundControl.Play(Sounds.SelectHex);
			}
		}

		/// <summary>
		/// Moves the selection and highlight without refreshing the panel or playing a sound.
		/// </summary>
		public void OnHighlightTile(Tile tile)
		{
			if(_currentTile != tile) 
			{
				_currentTile = tile;
				hexMap.SetSelected(tile);
			}
		}

		public void OnDeleteTile(Tile tile) 
		{
			uiGame.massDelete.OnSelectTile(tile);
		}
		
		/// <summary>
		/// Saves the new buy amount and refreshes the selected building's values, because its
		/// upgrade cost depends on this amount.
		/// </summary>
		public void SetBuyAmount(int amount) 
		{
			soundControl.Play(Sounds.Multiplier);
			gameData.buyAmount = amount;
			gameData.DataChanged(SerializeType.Static);
			if(_currentTile != null && _currentTile.building != null) 
			{
				_currentTile.building.UpdateValues();
			}
			UpdateTile();
		}

		/// <summary>
		/// Spends one key to explore the tile's area. This needs an AreasMap. It also completes a
		/// current area-unlock map task.
		/// </summary>
		public void UnlockArea(UnlockBuilding unlockArea)
		{
			if(map.keys >= 1)
			{
				map.keys--;
				(map as AreasMap).ExploreArea(unlockArea.tile.area);
				if(taskControl.currentTask is MapTask && (taskControl.currentTask as MapTask).taskMapType == MapTaskType.AreaUnlock)
				{
					taskControl.currentTask.Complete();
				}
				SelectNone();
				RefreshMap();
				soundControl.Play(Sounds.UnlockArea);
			}
		}

		public void OpenCards(ICardReceiver receiver)
		{
			uiGame.cardsSelect.Open(receiver);
		}

		/// <summary>
		/// Cargo icons are cosmetic, so they are skipped while play is paused or when icons are
		/// turned off.
		/// </summary>
		public void AddMovingCargo(bool loading, TrainCargo cargo, int index)
		{
			if(!_running || !gameData.showIcons)
			{
				return;
			}
			hexMap.AddCargo(loading, cargo, index);
		}
		
		public void AddDirectMovingCargo(Building building, Building target, ResourceType type, long amount)
		{
			if(!_running || !gameData.showIcons)
			{
				return;
			}
			hexMap.AddDirectCargo(building, target, type, amount);
		}

		/// <summary>
		/// Scales column and row by fixed factors into the camera's space and tests the point
		/// against the camera rectangle.
		/// </summary>
		public bool InScreen(Coords coords) 
		{
			_coordsToScreen.Set(coords.col * 2.22f, coords.row * 1.92f);
			return touchCamera.CameraRect.Contains(_coordsToScreen);
		}

		/// <summary>
		/// The price rises with the number of trains. Returns null without changes if the player
		/// cannot pay. Otherwise the train joins the station and the map, starts with a one-station
		/// path at the station's tile, and a save follows.
		/// </summary>
		public Train CreateTrain(TrainStation trainStation) 
		{
			// PAY
			double trainCost = values.GetTrainBaseCost(map.trains.Count);
			if(trainCost > map.cash) 
			{
				return null;
			}
			map.cash -= trainCost;

			Train train = new Train();
			trainStation.AddStationTrain(train);
			map.AddTrain(train);

			List<TrainStation> stations = new List<TrainStation>();
			stations.Add(trainStation);
			train.SetPath(null, stations);
			
			if(trainStation != null) {
				train.currenTile = trainStation.tile;
			}
			Save();
			soundControl.Play(Sounds.CreateTrain);
			return train;
		}

		public void RemoveTrain(Train train) 
		{
			train.Clear();
			hexMap.RemoveTrain(train);
			map.RemoveTrain(train);
			soundControl.Play(Sounds.Destroy);
		}

		/// <summary>
		/// Adds a building on the selected tile. If the map's values report a tech-level increase
		/// for this resource type, the new level's tab resource is announced and an offer is shown.
		/// </summary>
		public void AddBuilding(Building building, ResourceType type = ResourceType.NULL)
		{
			// Techtree
			if(map.mapValues.UpdateTechLevel(map.techLevel, type)) {
				map.IncreaseTechLevel();
				// Read after the increase, so level 3 maps to tab index 2.
				ResourceType newUnlocked = map.mapValues.techTreeTabs[map.techLevel - 1];
				uiGame.techLevelUp.Open(values.resourceIcons.ResolveType(newUnlocked), TypeUtil.GetTypeString(newUnlocked.ToString()));
				ShowOffer();
				
				uiGame.buildingList.UpdateBuildingResourceType(map.mapValues.unlockedResources, map.mapValues.rawMaterials);
				game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.TechTree, 3, 10f);
			}
			map.AddBuilding(_currentTile, building);
			
			map.mapValues.UpdateAvailable(type);
			building.UpdateValues();
			UpdateTile();
			UpdateNewTech();
		}

		private void ShowOffer() 
		{
			gameData.ShowOffer();
			if(gameData.offerRunning) {
				uiGame.ShowOffer();
			}
		}

		private void UpdateNewTech() 
		{
			if(map != null) {
				uiGame.UpdateNewTech(map.mapValues.newMaterials);
			}
		}

		public void ConfirmDeleteBuilding() 
		{
			uiGame.OpenDeleteConfirm();
		}

		/// <summary>
		/// Production stats are updated before the building is removed; an extractor updates only
		/// its own type, a factory updates all.
		/// </summary>
		public void DeleteBuilding() 
		{
			if(_currentTile.hasBuilding) 
			{
				if(_currentTile.building.type == BuildingType.Extractor) {
					production.UpdateType(map, _currentTile.building.GetProductionType());
				}
				if(_currentTile.building.type == BuildingType.Factory) {
					production.UpdateAll(map);
				}
				map.DeleteBuilding(_currentTile);
				UpdateTile();
				Save();
				soundControl.Play(Sounds.Destroy);
			}
		}

		/// <summary>
		/// Upgrades by the buy amount. On Mars it also costs special cash equal to the buy amount;
		/// for example, buy amount 10 needs at least 10 special cash as well as the cash cost.
		/// </summary>
		public void UpdateBuilding(Building building) 
		{
			bool canUpdate = map.cash >= building.updateCost;
			if(map.planet == Planet.Mars) {
				canUpdate = canUpdate && gameData.buyAmount <= map.specialCash;
			}

			if(canUpdate) 
			{
				map.cash -= building.updateCost;
				if(map.planet == Planet.Mars) {
					map.specialCash -= gameData.buyAmount;
				}
				building.IncreaseLevel(GetBuyAmount(building.level));
				_currentTile.OnBuildingUpgrade();
				UpdateTile();
				Save();
				soundControl.Play(Sounds.Upgrade);
				if(building.type == BuildingType.Extractor || building.type == BuildingType.Factory) {
					production.UpdateType(map, building.GetProductionType());
				}
			}
		}
		
		public void AddMapTrain(meldenex.industry.transport.Train trainData) 
		{
			hexMap.AddTrain(trainData);
		}
		
		/// <summary>
		/// Returns whether the upgrade was paid for; unlike the other upgrades it does not save.
		/// </summary>
		public bool UpdateStorage(Storage storage) {
			if(map.cash >= storage.updateCost) 
			{
				map.cash -= storage.updateCost;
				storage.IncreaseLevel(GetBuyAmount(storage.level));
				soundControl.Play(Sounds.Upgrade);
				return true;
			}
			return false;
		}
		
		public void UpdateTrain(Train train) {
			if(map.cash >= train.updateCost) 
			{
				map.cash -= train.updateCost;
				train.IncreaseLevel(GetBuyAmount(train.level));
				soundControl.Play(Sounds.Upgrade);
				Save();
			}
		}

		/// <summary>
		/// Off shows the off warning and any other mode clears the warning. The area is marked
		/// changed so the save includes the new mode.
		/// </summary>
		public void UpdateBuildingMode(ExtractorBuilding building, BuildingMode mode)
		{
			building.mode = mode;
			if(mode == BuildingMode.Off) {
				building.SetWarning(WarningType.Off);
			} else {
				building.SetWarning(WarningType.None);
			}
			building.DataChanged(SerializeType.Static);
			UpdateTile();
			building.tile.area.buildingsStaticChanged = true;
			Save();

			if(!_modeSlider) 
			{
				_modeSlider = true;
				soundControl.Play(Sounds.SliderSort);
				DOVirtual.DelayedCall(0.5f, () => _modeSlider = false);
			}
		}

		/// <summary>
		/// Costs 5 cola. The log entry reads the resource type from the selected tile.
		/// </summary>
		public void ReplenishDeposits(Tile tile)
		{
			if(gameData.cola < 5) 
			{
				uiGame.OnNotEnoughCola();
				return;
			}
			gameData.cola -= 5;
			ActivateBooster(BoosterType.InstaReplenish);
			Dictionary<string, object> data = new Dictionary<string, object>{{"Name", "InstaReplenish"}, {"Type", _currentTile.resourceType.ToString() }};
			gameSparks.LogEvent("Booster", data);
		}

		/// <summary>
		/// An open train panel takes priority over the selected building for renaming;
		/// GetBuildingName follows the same order.
		/// </summary>
		public void SetBuildingName(string newName) 
		{
			if(uiGame.controls.train.gameObject.activeSelf) 
			{
				uiGame.controls.train.train.name = newName;
				uiGame.controls.train.Name.text = newName;
				hexMap.UpdateTrain(uiGame.controls.train.train);
			}
			else if(_currentTile != null && _currentTile.hasBuilding)
			{
				_currentTile.building.name = newName;
				_currentTile.building.DataChanged(SerializeType.Static);
				_currentTile.area.buildingsStaticChanged = true;
				UpdateTile();
			}
		}

		public string GetBuildingName()
		{
			if(uiGame.controls.train.gameObject.activeSelf) 
			{
				return uiGame.controls.train.train.name;
			}
			else if(_currentTile != null && _currentTile.hasBuilding)
			{
				return _currentTile.building.name;
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Tears down the current game before a load, new game or reset. It clears the view,
		/// selection and card usages, resets the static ID counters so new objects start numbering
		/// from zero, stops the tick, restores a buy amount of 1 and moves the camera home. map is
		/// set to null last, after the steps that read it.
		/// </summary>
		private void Clear() 
		{
			_currentTile = null;
			if(map !=  null) 
			{
				map.mapValues.ClearBuildings();
			}

			hexMap.Clear();
			hexMap.SetSelected(null);
			cards.ResetUsages();
			if(cards.myCards != null) 
			{
				cards.UpdateMyCards(cards.myCards);
			}
			
			SelectNone();
			
			Tile.IDCOUNT = 0;
			Train.IDCOUNT = 0;
			Building.IDCOUNT = 0;
			meldenex.data.location.Area.IDCOUNT = 0;
			_running = false;
			touchCamera.mapMode = false;
			uiGame.buyAmount.ResetUI(1);
			UpdateNewTech();
			
			SetBuyAmount(1);
			touchCamera.MoveCameraTo(new Vector3(), false);
			touchCamera.ResetZoom();

			map = null;
		}

		private void UpdateTile() 
		{
			if(_currentTile != null) 
			{
				uiGame.UpdateTile(_currentTile);
			}
		}

		/// <summary>
		/// Only the Complete event is handled; it finishes the time-travel jump.
		/// </summary>
		private void OnWarp(WarpEventType type) 
		{
			switch(type)
			{
				case WarpEventType.Complete:
					TimeTraveled();
					break;
			}
		}

		/// <summary>
		/// After 5 seconds the welcome screen closes and the map becomes visible.
		/// </summary>
		private void ClearWelcome()
		{
			if(uiGame.welcome != null)
			{
				DOVirtual.DelayedCall(5f, () =>
				{
					uiGame.welcome.Close();
					hexMap.gameObject.SetActive(true);
				});
			}
		}

		/// <summary>
		/// Stops the tick by setting _hack and logs a Speed Hack event.
		/// </summary>
		private void OnDetected()
		{
			_hack = true;
			gameSparks.LogEvent("Speed Hack");
		}
	}
}
