/*
 * Wraps the GameSparks client for a Unity game. It tracks connectivity and login state, runs the
 * login chain, and sends server event requests for cards, daily rewards, saves, purchases and
 * analytics, passing each result into GameControl.game. Login runs from LoginAndroid (device
 * authentication) through AndroidControl and LoginGooglePlay to FinishLoginSuccess, then the
 * "MyCards" fetch, then LoadServerGameTime, which ends in GameControl.game.GameSparksLoggedIn;
 * FinishLoginFail ends a failed login with the same call. Purchases go BuyItem to ConsumeItem to
 * ActivateBooster, and UpdatePlayer to OnAcountDetails syncs currency and goods back into game
 * data. The flags loginStarted, remoteSaving, requestingDetails and errorLogged stop duplicate
 * requests from overlapping.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.Analytics;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.serialize;

namespace meldenex.control
{
    /// <summary>
    /// As a MonoBehaviour it is set up in Start, which subscribes AvailableChange, so login can
    /// begin by itself once GameSparks becomes available.
    /// </summary>
    public class GameSparksControl : MonoBehaviour
    {
        [HideInInspector]
        public Sprite offlineIcon;

        #region Game Status
        /// <summary>
        /// Set only by FinishLoginSuccess and cleared by FinishLoginFail and Start; most request
        /// methods below return silently while it is false.
        /// </summary>
        public bool isClientLoggedIn;
        /// <summary>
        /// Set once device authentication succeeds; LoginGooglePlay uses it to decide whether a
        /// missing Google Play code still counts as a successful login.
        /// </summary>
        public bool isDeviceLoggedIn;
        static bool _isOnline = false;
        /// <summary>
        /// Shared by all instances because it is static. It reports false while the Unity social
        /// local user is Away, whatever GameSparks availability is; otherwise it returns the value
        /// cached by Start and AvailableChange.
        /// </summary>
        public static bool isOnline
        {
            get
            {
                if (UnityEngine.Social.localUser.state == UnityEngine.SocialPlatforms.UserState.Away)
                {
                    return false;
                }
                else
                {
                    return _isOnline;
                }
            }
        }
        #endregion

        #region UserData
        /// <summary>
        /// True while a SaveProgress request is in flight; SaveGame drops calls while it is set,
        /// and both response branches clear it.
        /// </summary>
        public bool remoteSaving;
        /// <summary>
        /// Reset to false at the start of LoadServerGameTime and LoadServerGame.
        /// </summary>
        public bool hasMapData;
        public string mapData;
        public string coins;
        public string userID;
        /// <summary>
        /// Filled from the "data" string of the LoadProgress request with Path "sts"; set to 0 when
        /// that string fails to convert.
        /// </summary>
        public long playTime;
        /// <summary>
        /// Copy of the "RC" currency balance, refreshed in OnAcountDetails and mirrored into
        /// gameData.cola.
        /// </summary>
        public int RocketCola;
        #endregion

        #region GameSparks_Types
        public GameObject platformGO;
        public IPlatform platform;
        /// <summary>
        /// Throttles LogError to a single report per five-second window; cleared by a DOTween
        /// delayed call.
        /// </summary>
        private bool errorLogged = false;
        /// <summary>
        /// Keeps LoginAndroid from sending a second device authentication while one is pending;
        /// only Start and FinishLoginFail clear it, so a retry is possible only after a failure.
        /// </summary>
        private bool loginStarted = false;

        void Start()
        {
            platform = platformGO.GetComponent<IPlatform>();
            isClientLoggedIn = false;
            isDeviceLoggedIn = false;
            loginStarted = false;
            // From here on, every availability change updates _isOnline and may start a login
            // through AvailableChange.
            GS.GameSparksAvailable += AvailableChange;
            // Seeds the cached state so isOnline is meaningful before the first availability event
            // arrives.
            _isOnline = GS.Available;
        }

        #endregion

        #region Android Login
        public void LoginAndroid()
        {
            // Returns early if a login is pending or already finished, so repeated availability
            // events do not stack authentication requests.
            if(loginStarted || isClientLoggedIn)
            {
                return;
            }
            loginStarted = true;
            Debug.Log("DeviceAuthenticationRequest");
            // Success continues in OnLoginSuccessAndroid; failure goes to OnLoginFailure, which
            // ends the chain through FinishLoginFail.
            new DeviceAuthenticationRequest().Send(OnLoginSuccessAndroid, OnLoginFailure);
        }

        private void OnLoginSuccessAndroid(AuthenticationResponse result)
        {
            Debug.Log("DeviceLogin Succesful");
            isDeviceLoggedIn = true;
            // Device authentication alone does not mark the client logged in; isClientLoggedIn
            // waits for FinishLoginSuccess.
            AndroidControl.android.LoginGP();
        }

        private void OnLoginSuccess(AuthenticationResponse result)
        {
            Debug.Log("GameSpark Login!");
            FinishLoginSuccess();
        }

        private void OnLoginFailure(AuthenticationResponse error)
        {
            Debug.LogWarning("GameSpark Login ERROR!");
            // Writes the raw response JSON so the server's reason for the failure appears in the
            // log.
            Debug.LogError(error.JSONString);
            FinishLoginFail();
        }

        private void AvailableChange(bool available)
        {
            Debug.Log("AvailableChange " + available.ToString());
            _isOnline = available;
            // Starts a login only when the connection comes up and the client is not yet logged
            // in; LoginAndroid's own guard covers a login that is still pending.
            if(_isOnline && !isClientLoggedIn)
            {
                LoginAndroid();
            }
        }

        #endregion

        #region Google Play Login

        public void LoginGooglePlay()
        {
            // Reads the server auth code and display name from the Play Games platform instance;
            // either may be empty if the player is not signed in there.
            string code = GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode();
            string displayName = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();

            // If either value is missing, the Google Play link is skipped: a completed device
            // login still counts as success, otherwise login fails. For example, an empty code
            // with isDeviceLoggedIn true goes straight to FinishLoginSuccess.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(displayName))
            {
                if (isDeviceLoggedIn)
                {
                    FinishLoginSuccess();
                }
                else
                {
                    FinishLoginFail();
                }
                return;
            }
            
            // Connects the Google Play account, passing 10 as the timeout. The same handler is
            // given for success and error, so a failed connect still continues into
            // FinishLoginSuccess.
            new GooglePlayConnectRequest()
                .SetCode(code)
                .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
                .SetDisplayName(displayName)
                .SetSwitchIfPossible(true)
                .Send(OnLoginGooglePlay, OnLoginGooglePlay, 10);
        }

        /// <summary>
        /// Serves both outcomes of the connect request, so the result itself is never inspected.
        /// </summary>
        private void OnLoginGooglePlay(AuthenticationResponse result)
        {
            OnLoginSuccess(result);
        }
        #endregion

        #region Game Control Option

        /// <summary>
        /// Marks the client logged in before anything else, because the guarded requests that
        /// follow, including LoadServerGameTime, check isClientLoggedIn.
        /// </summary>
        public void FinishLoginSuccess()
        {
            Debug.Log("FinishLoginSuccess");
            isClientLoggedIn = true;
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("MyCards");
            request.Send((LogEventResponse response) =>
            {
                try
                {
                    // The inner try keeps an exception while refreshing cards from skipping
                    // LoadServerGameTime; the outer catch reports anything else through LogError.
                    if (!response.HasErrors)
                    {
                        try
                        {
                            GameControl.game.cards.RefreshMyCards(response.ScriptData.GetStringList("cards"));
                            GameControl.game.cards.loadedOnLine = true;
                        }
                        catch (Exception e)
                        {
                            LogError(e.Message, e.StackTrace);
                        }
                    }
                    // Runs after both successful and error responses, so the login chain always
                    // reaches GameSparksLoggedIn unless an exception is thrown first.
                    LoadServerGameTime();
                }
                catch (Exception e)
                {
                    LogError(e.Message, e.StackTrace);
                }
            });
        }

        public void FinishLoginFail()
        {
            Debug.Log("FinishLoginFail");
            // Clearing both flags lets LoginAndroid try again on the next availability change.
            isClientLoggedIn = false;
            loginStarted = false;
            // The game is notified through the same call that the success path ends with, so it
            // continues either way and can read isClientLoggedIn to tell the outcomes apart.
            GameControl.game.GameSparksLoggedIn();
        }

        public void UpdateMyCards()
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
           
            // Same "MyCards" request as in FinishLoginSuccess, but without the try/catch and
            // without continuing to LoadServerGameTime; errors are ignored.
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("MyCards");
            request.Send((LogEventResponse response) =>
            {
                if (!response.HasErrors)
                {
                    GameControl.game.cards.RefreshMyCards(response.ScriptData.GetStringList("cards"));
                        GameControl.game.cards.loadedOnLine = true;
                }
            });           
        }

        #endregion

        #region GameSparks_Events

        public void OpenPack(CardPackType type, Action<CardPackType, List<string>> packOpenCallBack)
        {
            // When this guard returns, packOpenCallBack is never invoked, so a caller waiting on
            // it gets no answer while offline.
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            new LogEventRequest().SetEventKey("OpenPack").SetEventAttribute("pack", type.ToString())
                .Send((LogEventResponse response) =>
            {
                // Stays null unless the response has no errors and reports success, so the
                // callback receives null for both an error and a refused pack.
                List<string> earnedCards = null;
                if (!response.HasErrors)
                {
                    bool packOpened = (bool)response.ScriptData.GetBoolean("success");
                    if (packOpened)
                    {
                        earnedCards = response.ScriptData.GetStringList("earned");
                        GameControl.game.cards.AddCards(earnedCards);
                    }
                }
                // Invoked once per response, whatever its outcome, with the pack type echoed back.
                packOpenCallBack.Invoke(type, earnedCards);
            });
        }

        ///// <summary>
        ///// Claim Daily SmarteX Card
        ///// </summary>
        public void UpdateDailySmarteX()
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }

            // The response carries a time in seconds and a card identifier, which are handed to
            // the store's SetupDaily; error responses are ignored.
            new LogEventRequest().SetEventKey("DLYSmarteX")
                .Send((LogEventResponse response) =>
                {
                    if (!response.HasErrors)
                    {
                        long sec = (long)response.ScriptData.GetLong("time");
                        string card = response.ScriptData.GetString("card");
                        GameControl.game.uiGame.store.SetupDaily(sec, card);
                    }
                });
        }

        ///// <summary>
        ///// Collect Daily SmarteX Card
        ///// </summary>
        public void GetDailySmarteX()
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }

            // Cards are added to the collection and shown only when the server reports success; no
            // one is notified on an error or a refusal.
            new LogEventRequest().SetEventKey("GetDS")
                .Send((LogEventResponse response) =>
                {
                    List<string> earnedCards = null;

                    if (!response.HasErrors)
                    {
                        bool packOpened = (bool)response.ScriptData.GetBoolean("success");
                        if (packOpened)
                        {
                            earnedCards = response.ScriptData.GetStringList("earned");
                            GameControl.game.cards.AddCards(earnedCards);
                            GameControl.game.uiGame.cards.ShowDailySmarteX(earnedCards);
                        }
                    }
                    
                });
        }

        ///// <summary>
        ///// Check Daily Reward
        ///// </summary>
        public void CheckDailyReward(bool collect = false)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            // The response decides the next step. If the reward is available, collecting refreshes
            // the account through UpdatePlayer, while a plain check shows the reward dialog with
            // the streak count. If it is not available, the free-pack check runs and
            // OnFreeCardAvailable toggles the free-card button. Example: collect false, available
            // true, daysInARow 3 leads to ShowDailyReward(3).
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("DLY");
            // Sent as the lowercase strings "true" and "false", unlike SaveGame, which sends
            // bool.ToString.
            request.SetEventAttribute("collect", collect ? "true" : "false");
            request.Send((LogEventResponse response) =>
            {
                if (!response.HasErrors)
                {
                    // Convert on the boxed nullable values turns a missing key into false and 0
                    // rather than throwing.
                    bool available = Convert.ToBoolean(response.ScriptData.GetBoolean("available"));
                    int daysInARow = Convert.ToInt32(response.ScriptData.GetInt("daysInARow"));
                    if (available)
                    {
                        if (collect)
                        {
                            UpdatePlayer();
                        }
                        else
                        {
                            GameControl.game.ShowDailyReward(daysInARow);
                        }
                    }
                    else
                    {
                        CheckFreePack(false, OnFreeCardAvailable);
                    }
                }
                else
                {
                    Debug.Log("Error getting daily reward...");
                }
            });
        }

        /// <summary>
        /// SaveGame
        /// </summary>
        public void SaveGame(string mapData, bool full, string mapid = null)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            // Only one save can be in flight; a call made while one is pending is dropped, not
            // queued.
            if (remoteSaving)
            {
                return;
            }
            remoteSaving = true;

            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("SaveProgress");
            request.SetEventAttribute("MapData", mapData);
            // bool.ToString yields "True" or "False" with a capital letter.
            request.SetEventAttribute("Full", full.ToString());
            // mapid defaults to null and is passed through as given.
            request.SetEventAttribute("MapID", mapid);

            request.Send((LogEventResponse response) =>
            {
                if (!response.HasErrors)
                {
                    // Cleared in both branches so the next SaveGame call can send again.
                    remoteSaving = false;
                    bool success = (bool)response.ScriptData.GetBoolean("success");
                    if (success)
                    {
                        // Built from the device's local short time and date at the moment the
                        // response arrives, not when the save was sent.
                        string saveMsg = "Last Save: " + System.DateTime.Now.ToShortTimeString() + " "
                            + System.DateTime.Now.ToShortDateString();
                        GameControl.game.OnSaveRemote(saveMsg);
                    }
                    else
                    {
                        GameControl.game.OnSaveRemote("Error Saving to Cloud!");
                    }
                }
                else
                {
                    remoteSaving = false;
                    Debug.Log("Error Saving Player Data...");
                }
            });
        }

        /// <summary>
        /// Load Last Saved Play Time
        /// </summary>
        public void LoadServerGameTime()
        {
            // When the client is not logged in or online, this counts as a failed login and ends
            // the chain through FinishLoginFail.
            hasMapData = false;
            if (!isClientLoggedIn || !isOnline)
            {
                FinishLoginFail();
                return;
            }

            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("LoadProgress");
            // Path "sts" selects a stored value that is read back as the last play time.
            request.SetEventAttribute("Path", "sts");

            request.Send((LogEventResponse response) =>
            {
                try
                {
                    if (!response.HasErrors)
                    {
                        if (response.ScriptData != null)
                        {
                            if (response.ScriptData.ContainsKey("data"))
                            {
								// The server string is converted to Int64, so "3600" gives
								// playTime 3600. A missing "data" key leaves playTime unchanged,
								// and a string that is not a number lands in the catch and sets it
								// to 0.
								playTime = Convert.ToInt64(response.ScriptData.GetString("data"));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    playTime = 0;
                }
                // Called after every response, including error responses, because it completes the
                // login chain begun in FinishLoginSuccess.
                GameControl.game.GameSparksLoggedIn();
            });
        }

        /// <summary>
        /// Load Last Save GameState
        /// </summary>
        public void LoadServerGame()
        {
            // Without a login or connection there is nothing to fetch, so a new game is started
            // instead.
            hasMapData = false;
            if (!isClientLoggedIn || !isOnline)
            {
                GameControl.game.NewGame();
                return;
            }

            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("LoadProgress");
            // An empty Path requests the full saved game, whose "data" string goes to
            // GameControl.game.StartLoading.
            request.SetEventAttribute("Path", string.Empty);

            request.Send((LogEventResponse response) =>
            {
                if (!response.HasErrors)
                {
                    string data = response.ScriptData.GetString("data");
                    GameControl.game.StartLoading(data);
                }
                else
                {
                    Debug.Log("Error Loading Player Data...");
                    // An error response falls back to loading the local save through the
                    // SaveDataManager coroutine.
                    StartCoroutine(SaveDataManager.LoadLocal());
                }
            });
        }

        public void GooglePlayValidatePurchace(string inAppPurchaseData, string inAppDataSignature, Action<bool> onValidatePurchase)
        {
            // Unlike the other requests, this one has no login or online guard. The callback is
            // told whether the server accepted the signed purchase data, and acceptance also
            // refreshes the account through UpdatePlayer.
            new GooglePlayBuyGoodsRequest()
                  .SetSignature(inAppDataSignature)
                  .SetSignedData(inAppPurchaseData)
                  .Send((response) =>
                  {                      
                      if (!response.HasErrors)
                      {
                          onValidatePurchase.Invoke(true);
                        UpdatePlayer();
                      }
                      else
                      {
                          onValidatePurchase.Invoke(false);
                      }
                  });
        }

        public void CheckZeppelinReward(bool collect, Action<bool, string, int> availableCallback)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            // The callback gets the availability flag and reward. The elapsed time is passed only
            // when the reward is not available, 0 otherwise. An error response yields (false,
            // empty string, 0), and the guard above returns without any callback.
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("Zeppelin");
            request.SetEventAttribute("collect", collect ? "true" : "false");

            request.Send((LogEventResponse response) =>
            {
                if (!response.HasErrors)
                {
                    bool available = (bool)response.ScriptData.GetBoolean("available");
                    string reward = response.ScriptData.GetString("reward");
                    int elapsedLast = (int)response.ScriptData.GetInt("elapsedLast");
                    if (available)
                    {
                        availableCallback.Invoke(available, reward, 0);
                    }
                    else
                    {

                        availableCallback.Invoke(available, reward, elapsedLast);
                    }
                }
                else
                {
                    availableCallback.Invoke(false, string.Empty, 0);
                }
            });
        }

        public void CheckFreePack(bool collect, Action<bool, string, int> availableCallback)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            // Same request shape and callback contract as CheckZeppelinReward, using the
            // "FreePack" event.
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("FreePack");
            request.SetEventAttribute("collect", collect ? "true" : "false");

            request.Send((LogEventResponse response) =>
            {
                if (!response.HasErrors)
                {
                    bool available = (bool)response.ScriptData.GetBoolean("available");
                    string reward = response.ScriptData.GetString("reward");
                    int elapsedLast =(int)response.ScriptData.GetInt("elapsedLast");
                    if (available)
                    {
                        availableCallback.Invoke(available, reward, 0);
                    }
                    else
                    {

                        availableCallback.Invoke(available, reward, elapsedLast);
                    }
                }
                else
                {
                    availableCallback.Invoke(false, string.Empty, 0);
                }
            });
        }
        public void LoadGameUserId(string userId)
        {
        }

        /// <summary>
        /// Set by UpdatePlayer and cleared at the top of OnAcountDetails; calls made between the
        /// two are dropped.
        /// </summary>
        bool requestingDetails = false;

        public void UpdatePlayer()
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            if (requestingDetails)
            {
                return;
            }
            requestingDetails = true;
            // The half-second DOTween delay lets several UpdatePlayer calls in quick succession
            // collapse into one AccountDetailsRequest, since the flag is already set.
            DOVirtual.DelayedCall(0.5f, delegate
            {
                new AccountDetailsRequest().Send(OnAcountDetails);
            });
        }

        public void LogError(string message, string stackTrace)
        {
            // Errors are reported only while logged in and online; earlier errors are not kept.
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            if (errorLogged)
            {
                return;
            }
            errorLogged = true;

            // The stack trace has tabs and line breaks stripped by the regex so it travels as a
            // single line, and VERSION.VER is attached to identify the build.
            LogEvent("Error", new Dictionary<string, object>()
                { { "Message", message }, { "Version", VERSION.VER }, { "StackTrace", Regex.Replace(stackTrace, @"\t|\n|\r", string.Empty) } }
            );

            // Re-arms LogError after five seconds; errors raised in the meantime are dropped, not
            // queued.
            DOVirtual.DelayedCall(5, delegate
            {
                errorLogged = false;
            });
        }

        public void LogEvent(string key)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }
            // Each event goes both to GameSparks analytics and to Unity Analytics; the GameSparks
            // response is ignored.
            var request = new AnalyticsRequest();
            request.SetKey(key);
            request.Send((response) =>
            {
            });
            Analytics.CustomEvent(key);
        }

        public void LogEvent(string key, Dictionary<string, object> dictionary)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }

            var request = new AnalyticsRequest();
            // The dictionary is wrapped in GSRequestData for GameSparks and passed unchanged to
            // Unity Analytics.
            request.SetKey(key).SetData(new GSRequestData(dictionary));
            request.Send((response) =>
            {
            });
            Analytics.CustomEvent(key, dictionary);
        }

        #endregion

        #region GameSparks_Data

        public void BuyItem(BoosterType booster)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }

            if (!_isOnline)
            {
                GameControl.game.uiGame.ShowAlert(offlineIcon, "You need to be online to use The Shop!");
                return;
            }

            // Boosters without a case here leave shortCode empty, and nothing is sent for them.
            // Example: TimeCrystals24 maps to "TC24", is bought for one unit of the "RC" currency,
            // then ConsumeItem("TC24") activates BoosterType.TimeCrystals24 and refreshes the
            // account.
            string shortCode = string.Empty;
            switch (booster)
            {
                case BoosterType.TimeCrystals2:
                    shortCode = "TC2";
                    break;
                case BoosterType.TimeCrystals24:
                    shortCode = "TC24";
                    break;
                case BoosterType.TimeCrystals100:
                    shortCode = "TC100";
                    break;
                case BoosterType.DoubleProduction4:
                    shortCode = "D4";
                    break;
                case BoosterType.ProductionBoost:
                    shortCode = "PB";
                    break;
                case BoosterType.DoubleProduction24:
                    shortCode = "D24";
                    break;
                case BoosterType.ChangeTile:
                    shortCode = "CHT";
                    break;
                case BoosterType.ResetKeep:
                    shortCode = "RK";
                    break;
                case BoosterType.InstaReplenish:
                    shortCode = "IR";
                    break;
                case BoosterType.InstaUpgrade:
                    shortCode = "IU";
                    break;
                case BoosterType.Coins1:
                    shortCode = "CN1";
                    break;
                case BoosterType.Coins2:
                    shortCode = "CN2";
                    break;
                case BoosterType.Coins3:
                    shortCode = "CN3";
                    break;
                default: break;
            }

            if (shortCode != string.Empty)
            {
                BuyVirtualGoodsRequest request = new BuyVirtualGoodsRequest();
                request.SetCurrencyShortCode("RC");
                request.SetQuantity(1);
                request.SetShortCode(shortCode);
                request.Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        // Every item returned by the purchase goes through ConsumeItem, which
                        // activates most boosters and returns early for "PB" and "RA".
                        foreach (var item in response.BoughtItems)
                        {
                            ConsumeItem(item.ShortCode);
                        }

                        // Because ConsumeItem returns early for these codes, their purchase is
                        // logged, confirmed in the UI and followed by an account refresh here
                        // instead.
                        if (shortCode == "PB" || shortCode == "RA")
                        {
                            LogEvent("Booster", new Dictionary<string, object> { { "Name", booster.ToString() } });
                            GameControl.game.uiGame.succesfulPurchase.Open(booster, string.Empty);
                            UpdatePlayer();
                        }
                    }
                });
            }
        }

        private void ConsumeItem(string shortCode)
        {
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }

            // "PB" and "RA" stay in the inventory; OnAcountDetails reads their counts as the boost
            // multiplier and the remove-ads flag.
            if (shortCode == "PB" || shortCode == "RA")
            {
                return;
            }

            ConsumeVirtualGoodRequest request = new ConsumeVirtualGoodRequest();
            request.SetQuantity(1);
            request.SetShortCode(shortCode);
            request.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // Maps a consumed short code back to its BoosterType; a code without a case is
                    // still consumed, but no booster is activated.
                    switch (shortCode)
                    {
                        case "TC2":
                            GameControl.game.ActivateBooster(BoosterType.TimeCrystals2);
                            break;
                        case "TC24":
                            GameControl.game.ActivateBooster(BoosterType.TimeCrystals24);
                            break;
                        case "TC100":
                            GameControl.game.ActivateBooster(BoosterType.TimeCrystals100);
                            break;
                        case "D4":
                            GameControl.game.ActivateBooster(BoosterType.DoubleProduction4);
                            break;
                        case "D24":
                            GameControl.game.ActivateBooster(BoosterType.DoubleProduction24);
                            break;
                        case "CHT":
                            GameControl.game.ActivateBooster(BoosterType.ChangeTile);
                            break;
                        case "RK":
                            GameControl.game.ActivateBooster(BoosterType.ResetKeep);
                            break;
                        case "IR":
                            GameControl.game.ActivateBooster(BoosterType.InstaReplenish);
                            break;
                        case "IU":
                            GameControl.game.ActivateBooster(BoosterType.InstaUpgrade);
                            break;
                        case "SP1":
                            GameControl.game.ActivateBooster(BoosterType.SpecialPack1);
                            break;
                        case "SP2":
                            GameControl.game.ActivateBooster(BoosterType.SpecialPack2);
                            break;
                        case "STP":
                            GameControl.game.ActivateBooster(BoosterType.StarterPack);
                            break;
                        case "CN1":
                            GameControl.game.ActivateBooster(BoosterType.Coins1);
                            break;
                        case "CN2":
                            GameControl.game.ActivateBooster(BoosterType.Coins2);
                            break;
                        case "CN3":
                            GameControl.game.ActivateBooster(BoosterType.Coins3);
                            break;
						case "TC1":
						GameControl.game.ActivateBooster(BoosterType.TimeCrystal);
							break;
						case "CNB":
						GameControl.game.ActivateBooster(BoosterType.CoinsAssist);
						break;
						case "AB":
							GameControl.game.ActivateBooster(BoosterType.AndroidBeta);
							break;
					}
                    // Every successful consumption asks for an account refresh; the
                    // requestingDetails flag and the delay in UpdatePlayer merge these into fewer
                    // requests.
                    UpdatePlayer();
                }
            });
        }

        private void OnAcountDetails(AccountDetailsResponse obj)
        {
            // Cleared before the guard so a later UpdatePlayer call can go out even when this
            // response is discarded.
            requestingDetails = false;
            if (!isClientLoggedIn || !isOnline)
            {
                return;
            }

            try
            {
                bool needToConsume = false;
                bool removedAds = false;

                userID = obj.UserId;

                // Update Coins
                RocketCola = (int)obj.Currencies.GetInt("RC");
                GameControl.game.gameData.cola = RocketCola;
                // The store's cola label is written only while the store is open.
                if (GameControl.game.uiGame.store.gameObject.activeSelf)
                {
                    GameControl.game.uiGame.store.colaAmount.text = RocketCola.ToString();
                }
                
                // Each virtual good either sets game data or is consumed. A "PB" count of 2 gives
                // boostMultiplier 3. Pack counts are copied as they are, and "DX" triggers
                // GetDailySmarteX. Any other key is consumed once per unit, so "TC2" with amount 3
                // makes three ConsumeItem calls.
                foreach (var key in obj.VirtualGoods.BaseData.Keys)
                {
                    // The value is parsed from its string form; a value that is not an integer
                    // throws and is reported through the catch below.
                    int amount = int.Parse(obj.VirtualGoods.BaseData[key].ToString());
                    switch (key)
                    {
                        case "PB":
                            GameControl.game.gameData.boostMultiplier = amount + 1;
                            GameControl.game.uiGame.store.UpdateBoostAmount();
                            break;
                        case "RA":
                            GameControl.game.gameData.removeAds = true;
                            removedAds = true;
                            GameControl.game.uiGame.store.removeAdsBooster.gameObject.SetActive(false);
                            if (GameControl.game.gameData.offerRunning)
                            {
                                GameControl.game.gameData.offerRunning = false;
                                GameControl.game.uiGame.StopOffer();
                            }
                            break;
                        case "FreePack":
                            GameControl.game.gameData.freePacks = amount;
                            break;
                        case "NormalPack":
                            GameControl.game.gameData.normalPacks = amount;
                            break;
                        case "EpicPack":
                            GameControl.game.gameData.epicPacks = amount;
                            break;
                        case "LegendaryPack":
                            GameControl.game.gameData.legendaryPacks = amount;
                            break;
                        case "DX":
                            GetDailySmarteX();
                            break;
                        default:
                            // An amount of 0 consumes nothing and leaves needToConsume false.
                            for (int i = 0; i < amount; i++)
                            {
                                ConsumeItem(key);
                                needToConsume = true;
                            }
                            break;
                    }
                }
                if (needToConsume)
                {
                    // requestingDetails was cleared at the top, so this refresh goes through and
                    // picks up the inventory after consumption.
                    UpdatePlayer();
                }
                if (!removedAds)
                {
                    // Remove-ads is switched off whenever this response holds no "RA" key, so the
                    // server inventory overrides the local flag.
                    GameControl.game.gameData.removeAds = false;
                }
            }
            catch (Exception e)
            {
                LogError(e.Message, e.StackTrace);
            }
        }
        
        /// <summary>
        /// Matches the Action&lt;bool, string, int&gt; callback used by CheckFreePack; the reward
        /// and elapsed time are ignored and only the free-card object's visibility follows
        /// availability.
        /// </summary>
        private void OnFreeCardAvailable(bool available, string reward, int elapsedLast = 0)
        {
            GameControl.game.uiGame.freeCard.SetActive(available);
        }

        #endregion
    }
}
