/*
 * Holds the player's progress (crystals, card packs, TV boost time, maps, display toggles, a timed
 * offer) and turns it into one pipe-separated string and back. Most mutators call DataChanged,
 * which only sets a dirty flag. Serialize rebuilds the cached string only when that flag is set or
 * the cache is empty, so repeated saves reuse the last string. Deserialize reads fields by
 * position, treats everything after the first eight as optional with per-field fallbacks, and
 * pushes results into the UI and card collection through GameControl.game. The daily full-save
 * time lives apart from the string, in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using meldenex.data;
using meldenex.serialize;
using meldenex.utils;

namespace meldenex.control
{
	public class GameData : ISerializable
	{
		public const int Max_Seconds = 43200;

		/// <summary>
		/// Remaining boost seconds; on load, tvBoost is recomputed as this being above zero.
		/// </summary>
		public double boostTVTime;

		public int freePacks;

		public int normalPacks;

		public int epicPacks;

		public int legendaryPacks;

		public int buyAmount;

		public int boostMultiplier;

		public int boostGoldMultiplier;

		public int tutorialStep;

		public ObscuredInt crystals;

		public DateTime startTimeStamp;

		public Rect mapBounds;

		public Planet maxMap;

		public Planet currentMap;

		public bool tvBoost;

		public int cola;

		public DateTime lastPauseTime;

		public bool removeAds;

		public bool showIcons;

		public bool showNumbers;

		public bool offer;
        public bool offerRunning;

		public DateTime offerTimeStamp;

		public DateTime fullSaveTimeStamp;

		/// <summary>
		/// Dirty flag: while false and stringData is non-empty, Serialize returns the cached text
		/// unchanged.
		/// </summary>
		private bool changedData;

		/// <summary>
		/// Cache of the last serialized text, cleared and rebuilt in place when dirty.
		/// </summary>
		private StringBuilder stringData = new StringBuilder();

		private StringBuilder cardsData = new StringBuilder();
		public GameData()
		{
			this.crystals = default(ObscuredInt);
			this.mapBounds = default(Rect);
			this.startTimeStamp = DateTime.Now;
			this.offerTimeStamp = DateTime.Now;
			if (PlayerPrefs.HasKey("FullSave"))
			{
				// Reads the tick count that FullSave writes; with no key, the time is set two days
				// back so the first FullSave call passes its 86400-second check.
				this.fullSaveTimeStamp = new DateTime(Convert.ToInt64(PlayerPrefs.GetString("FullSave")));
			}
			else
			{
				this.fullSaveTimeStamp = DateTime.Now.AddDays(-2.0);
			}
			this.freePacks = 0;
			this.normalPacks = 0;
			this.epicPacks = 0;
			this.legendaryPacks = 0;
			this.boostMultiplier = 1;
			this.boostGoldMultiplier = 1;
			this.showIcons = true;
			this.showNumbers = false;
			this.offer = false;
			// Starts dirty so the first Serialize builds the string.
			this.DataChanged(SerializeType.Static);
		}

        public void ShowOffer()
        {
            // Returns early when an offer already exists, so repeat calls don't restart its
            // 24-hour window.
            if (removeAds || offer) return;
            offer = true;
            offerRunning = true;
            offerTimeStamp = System.DateTime.Now;
            DataChanged(SerializeType.Static);
        }

        public string RemainingOffer()
        {
            // Whole seconds since the offer began; e.g. 3600 elapsed gives 86400 - 3600 = 82800 to
            // the formatter below.
            long seconds = (long)System.DateTime.Now.Subtract(offerTimeStamp).TotalSeconds;
            if (removeAds || seconds > 24 * 60 * 60) //24 hours
            {
                offerRunning = false;
                // Called on every call once the 24 hours have passed, not only the first time.
                GameControl.game.uiGame.StopOffer();
            }
            else
            {
                offerRunning = true;
            }
            return Formater.FormatTimeSingle(24 * 60 * 60 - seconds);
        }

        public void OfferReset()
        {
            if (removeAds || !offer) return;

            long seconds = (long)System.DateTime.Now.Subtract(offerTimeStamp).TotalSeconds;
            // After seven days the offer flag is cleared, which lets ShowOffer start a new offer.
            if (seconds > 7 * 24 * 60 * 60) //seven days
            {
                offer = false;
            }
        }
		
		public void ReduceCrystals(int value)
		{
			// Clamps at zero: 5 crystals minus 8 gives 0, not -3.
			this.crystals = Mathf.Max(0, (int)this.crystals - value);
			DataChanged(SerializeType.Static);
		}

		public void AddTVBoost(double amount)
		{
			this.boostTVTime += amount;
			this.tvBoost = true;
			// Added time stacks, but the gold multiplier stays 2 however much time is added.
			this.boostGoldMultiplier = 2;
			this.DataChanged(SerializeType.Static);
		}

		public void DecreaseTVBoost(double seconds)
		{
			this.boostTVTime -= seconds;
			// Overshoot clamps: 3 seconds left minus 5 gives 0, ends the boost and resets the gold
			// multiplier to 1.
			if (this.boostTVTime <= 0.0)
			{
				this.tvBoost = false;
				this.boostTVTime = 0.0;
				this.boostGoldMultiplier = 1;
			}
			this.DataChanged(SerializeType.Static);
		}

		public bool FullSave()
		{
			// Returns true at most once per 86400 seconds; the timestamp is written to PlayerPrefs
			// at once, so the limit holds across restarts.
			if (DateTime.Now.Subtract(this.fullSaveTimeStamp).TotalSeconds > 86400.0)
			{
				this.fullSaveTimeStamp = DateTime.Now;
				PlayerPrefs.SetString("FullSave", this.fullSaveTimeStamp.Ticks.ToString());
				return true;
			}
			return false;
		}

		public long PlaySeconds()
		{
			long seconds = 0L;
			if (this.startTimeStamp > DateTime.MinValue && this.startTimeStamp < DateTime.MaxValue)
			{
				seconds = (long)DateTime.Now.Subtract(this.startTimeStamp).TotalSeconds;
			}
			return seconds;
		}

		public int CardPackNum(CardPackType type)
		{

			// Reads the counts from GameControl.game.gameData rather than this instance; any other
			// pack type yields 0.
			switch (type)
			{
			case CardPackType.FreePack:
				return GameControl.game.gameData.freePacks;
			case CardPackType.NormalPack:
				return GameControl.game.gameData.normalPacks;
			case CardPackType.EpicPack:
				return GameControl.game.gameData.epicPacks;
			case CardPackType.LegendaryPack:
				return GameControl.game.gameData.legendaryPacks;
			}
			return 0;
		}

		public void DataChanged(SerializeType type)
		{
			// The type argument is ignored; any call marks the whole static string dirty.
			this.changedData = true;
		}

		public void Serialize(SerializeType stype, out object data)
		{
			data = null;
			// Only Static is handled; other types leave data null.
			if (stype == SerializeType.Static)
			{
				if (this.changedData || this.stringData.Length == 0)
				{
                    // ** at phases - adjust text at the Deserialize()
					this.stringData.Length = 0;
					// Field order by index: 0 start ticks, 1 tutorial step, 2 crystals, 3 boost
					// time, 4 current map, 5 max map, 6–7 display bools, 8 removeAds, 9 offer, 10
					// offer ticks, then cards at 11 and buyAmount at 12.
					this.stringData.Append(string.Concat(new object[]
					{
						string.Empty,
						this.startTimeStamp.Ticks,
						'|',
						this.tutorialStep,
						'|',
						(int)this.crystals,
						'|',
						this.boostTVTime,
						'|',
						(int)this.currentMap,
						'|',
						(int)this.maxMap,
						'|',
						this.showIcons,
						'|',
						this.showNumbers,
						'|',
                        removeAds,
                        '|',
                        offer,
                        '|',
                        offerTimeStamp.Ticks
					}));
					if (GameControl.game.cards.loadedOnLine)
					{
						if (GameControl.game.cards.myCards != null && GameControl.game.cards.myCards.Count > 0)
						{
							this.cardsData.Length = 0;
							this.cardsData.Append(string.Empty + GameControl.game.cards.myCards[0] + ',');
							// The first card goes first, then the rest run from the last one back:
							// [A,B,C,D] is written as "A,D,C,B".
							for (int i = GameControl.game.cards.myCards.Count - 1; i >= 1; i--)
							{
								this.cardsData.Append(GameControl.game.cards.myCards[i] + ',');
							}
							// Drops the trailing comma.
							this.cardsData.Remove(this.cardsData.Length - 1, 1);
							this.stringData.Append(string.Concat(new object[]
							{
								string.Empty,
								'|',
								this.cardsData
							}));
						}
						else
						{
							// The space lands after the offer ticks (Int64 parsing allows trailing
							// whitespace), and with the '|' added below it makes index 11 empty,
							// which the Length > 1 check in Deserialize skips.
							this.stringData.Append(" " + '|');
						}
					}
					else
					{
						this.stringData.Append(" " + '|');
					}
					this.stringData.Append(string.Concat(new object[]
					{
						string.Empty,
						'|',
						this.buyAmount
					}));
					this.changedData = false;

				}
				data = this.stringData.ToString();
			}
		}

		public void Deserialize(object data, SerializeType stype)
		{
			bool flag = stype == SerializeType.Static;
			if (flag)
			{
				// Indexes 0–7 are read with no guard, so a string with fewer fields throws out of
				// this method.
				string[] array = Convert.ToString(data).Split(new char[]
				{
					'|'
				});
				this.startTimeStamp = new DateTime(Convert.ToInt64(array[0]));
				this.tutorialStep = Convert.ToInt32(array[1]);
				this.crystals = Convert.ToInt32(array[2]);
				this.boostTVTime = Convert.ToDouble(array[3]);
				this.currentMap = (Planet)Convert.ToInt32(array[4]);
				this.maxMap = (Planet)Convert.ToInt32(array[5]);
				this.showIcons = Convert.ToBoolean(array[6]);
				this.showNumbers = Convert.ToBoolean(array[7]);
                // A string with only the first eight fields skips removeAds, offer, cards and
                // buyAmount, leaving their current values.
                if (array.Length > 8)
                {
                    bool startedGame = true;
                    try
                    {
                        this.removeAds = Convert.ToBoolean(array[8]);
                    }
                    catch (Exception)
                    {
                        // A bad or missing removeAds or offer field stops the saved card list from
                        // loading.
                        startedGame = false;
                    }
                    //include offer load
                    try
                    {
                        this.offer = Convert.ToBoolean(array[9]);
                        this.offerTimeStamp = new DateTime(Convert.ToInt64(array[10]));
                        if(offer)
                        {
                            // Counts as running only within 86400 seconds of the stored offer
                            // time.
                            offerRunning = System.DateTime.Now.Subtract(offerTimeStamp).TotalSeconds < 86400; //24 hours 
                            if (offerRunning)
                            {
                                GameControl.game.uiGame.ShowOffer();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        startedGame = false;
                    }
                    //end include offer load

                    if (startedGame && !GameControl.game.cards.loadedOnLine)
                    {
                        try
                        {
                            if (array[11].Length > 1)
                            {
                                string[] cardsString = Convert.ToString(array[11]).Split(new char[] { ',' });
                                List<string> newCards = new List<string>();
                                {
                                    foreach (string id in cardsString)
                                    {
                                        newCards.Add(id);
                                    }
                                }
                                if (newCards != null && newCards.Count > 0)
                                {
                                    // Cards arrive in the order written by Serialize, not the
                                    // original list order.
                                    GameControl.game.cards.RefreshMyCards(newCards);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Card parse errors are logged and swallowed; loading continues with
                            // buyAmount.
                            GameControl.game.gameSparks.LogError(ex.Message, ex.StackTrace);
                        }
                    }
                    try
                    {
                        this.buyAmount = Convert.ToInt32(array[12]);
                    }
                    catch (Exception)
                    {
                        // A missing or non-numeric field falls back to 1 before the UI is reset
                        // with it.
                        this.buyAmount = 1; //default
                    }
                    GameControl.game.uiGame.buyAmount.ResetUI(this.buyAmount);
                }
				this.tvBoost = (this.boostTVTime > 0.0);
			}
		}
	}
}
