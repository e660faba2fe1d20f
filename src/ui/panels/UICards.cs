/*
 * Shows the player's card collection and card packs on two pages, opens packs through the
 * gameSparks service, and reveals up to three earned cards. The panel also serves as the item pool
 * for its own card grid: each row holds four cards and is bound through OnItemLoaded. Free-pack
 * availability is checked when the panel opens, and the result is shown either as an ad button, as
 * an automatic collection when removeAds is set, or as a countdown that schedules one recheck when
 * it is under a minute. Pack counts are kept in gameData and copied into the pack widgets after
 * every change.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using RecyclableListView;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.assets.values;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels {
	public class UICards : UIVisible, IListItemPool, IUICardProvider {

		public const int Columns = 4;

		public GameObject MyCardsPage;
		public GameObject CardPacksPage;
		public GameObject CardTemplate;
		public Button MyCards;
		public Button OpenPacks;

		public Button RevealBack;
		public Button BuyPacks;
		public GameObject EmptyTube;
		public GameObject RevealBackBG;
		public GameObject RevealedCards;

		public List<UICardReveal> RevealCards;
		public List<UICardPack> CardPacks;
		public List<TextMeshProUGUI> CardPacksNums;
		public UICardDrop DropTarget;
		public RecyclableList cardList;

		/// <summary>
		/// Static, so pooled rows are shared by every instance and outlive any one opening of the
		/// panel.
		/// </summary>
		private static List<RecyclableListItemBase> _poolC = new List<RecyclableListItemBase>();

		/// <summary>
		/// Inactive parent for pooled rows, which keeps stored rows hidden without destroying them.
		/// </summary>
		private Transform _poolStorage;
		/// <summary>
		/// Number of revealed cards still face down; the back button appears when it reaches zero.
		/// </summary>
		private int cardsToReveal;

		public List<CardEntry> cardsDataList { get; set; }

		public Button WatchAd;
		public TextMeshProUGUI WatchAdLabel;
		public Button Close;

		public void Awake() {
			MyCards.onClick.AddListener(ShowMyCards);
			OpenPacks.onClick.AddListener(ShowMyPacks);

			this._poolStorage = new GameObject("PoolStorage").transform;

			this._poolStorage.SetParent(this.transform, false);
			this._poolStorage.gameObject.SetActive(false);

			RevealBackBG.SetActive(false);
			RevealedCards.SetActive(false);

			cardList.onItemLoaded += OnItemLoaded;

			BuyPacks.onClick.AddListener(OnBuyPacks);

			Close.onClick.AddListener(CloseWindow);
			RevealBack.onClick.AddListener(OnCloseReveal);

			WatchAd.interactable = false;
			WatchAd.onClick.AddListener(OnWatchAd);
		}

		private void OnBuyPacks() {
			CloseWindow();
			GameControl.game.uiGame.OpenStore(ShopPage.Packs);
		}

		public void Open() {
			this.gameObject.SetActive(true);
			OpenWindow();

			UpdateItems();
			ShowMyPacks();
			GameControl.game.gameSparks.CheckFreePack(false, OnRewardAvailable);

			GameControl.game.soundControl.Play(Sounds.OpenSmartex);
		}

		public void OnRewardAvailable(bool available, string reward, int elapsedLast = 0) {
			GameControl.game.uiGame.freeCard.SetActive(available);

			// With removeAds set, an available pack is claimed at once through a second
			// CheckFreePack call instead of offering an ad.
			if (available && GameControl.game.gameData.removeAds) {
				GameControl.game.gameSparks.CheckFreePack(true, OnRewardCollected);
				WatchAd.interactable = false;
				WatchAdLabel.text = "Free Pack\nCollected!";
			} else if (available && AndroidAdsControl.ads.AdAvailable) {
				WatchAdLabel.text = "Watch Video\nGet Free Pack";
				WatchAd.interactable = true;
			} else if (elapsedLast == 0) {
				WatchAdLabel.text = "Free Pack\nNot Available";
			} else {
				// Remaining seconds are a fixed constant minus elapsedLast. A recheck is scheduled
				// only when fewer than 60 seconds remain, so longer waits refresh only when the
				// panel is opened again.
				long seconds = 28790 - elapsedLast;
				WatchAdLabel.text = "Next Pack\nin " + Formater.FormatTimeSingle(seconds);
				WatchAd.interactable = false;
				if (seconds < 60) {
					DOVirtual.DelayedCall(seconds, OnRefresh);
				}
			}

		}

		private void OnRefresh() {
			// The delayed call can fire after the panel closes, so it is ignored unless the panel
			// is still active.
			if (!this.gameObject.activeInHierarchy) {
				return;
			}
			GameControl.game.gameSparks.CheckFreePack(false, OnRewardAvailable);
		}

		protected void OnWatchAd() {
			WatchAd.interactable = false;
			AndroidAdsControl.ads.ShowAd(AdRewardType.FreePack);
		}

		public void GetFreePack() {
			GameControl.game.gameSparks.CheckFreePack(true, OnRewardCollected);
		}
		public void OnRewardCollected(bool available, string reward, int elapsedLast = 0) {
			// The local free-pack count rises only when the service reports the reward as
			// "FreePack".
			if (available && reward == "FreePack") {
				GameControl.game.gameData.freePacks++;
				CardPacks[0].Setup(this);
				CardPacksNums[0].text = CardPacks[0].num.ToString();
				GameControl.game.uiGame.freeCard.SetActive(false);
			}
		}



		void OnItemLoaded(RecyclableListItemBase item) {
			UICardRow row = item as UICardRow;
			row.Setup(this, item.Index, Columns);
		}

		private void OnCloseReveal() {
			RevealedCards.SetActive(false);

			GameControl.game.soundControl.Play(Sounds.GenericClose);
		}

		private void ShowMyCards() {
			MyCardsPage.SetActive(true);
			CardPacksPage.SetActive(false);
			UpdateItems();
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		private void ShowMyPacks() {
			MyCardsPage.SetActive(false);
			CardPacksPage.SetActive(true);
			RevealBackBG.SetActive(false);
			UpdatePacks();
			GameControl.game.soundControl.Play(Sounds.GenericBeep);
		}

		void UpdatePacks() {
			for (int i = CardPacks.Count - 1; i >= 0; i--) {
				CardPacks[i].Setup(this);
				CardPacksNums[i].text = CardPacks[i].num.ToString();
			}
		}

		public void CardRevealed() {
			cardsToReveal--;
			if (cardsToReveal <= 0) {
				RevealBackBG.SetActive(true);
			}
		}

		/// <summary>
		/// The pack widget is destroyed right away, while the earned cards arrive later through
		/// OnCardsRevealed.
		/// </summary>
		public void OpenPack(UICardPack pack) {
			pack.StopDropAnimation();
			RevealedCards.SetActive(false);
			GameControl.game.gameSparks.OpenPack(pack.type, OnCardsRevealed);
			Destroy(pack.gameObject);
			GameControl.game.soundControl.Play(Sounds.GenericYes);
		}

		private void OnCardsRevealed(CardPackType type, List<string> earned) {
			if (earned != null && earned.Count > 0) {
				// CardPacks and CardPacksNums are indexed in the order free, normal, epic,
				// legendary, matching these cases.
				switch (type) {
					case CardPackType.FreePack:
						GameControl.game.gameData.freePacks--;
						CardPacks[0].Setup(this);
						CardPacksNums[0].text = CardPacks[0].num.ToString();
						break;
					case CardPackType.NormalPack:
						GameControl.game.gameData.normalPacks--;
						CardPacks[1].Setup(this);
						CardPacksNums[1].text = CardPacks[1].num.ToString();
						break;
					case CardPackType.EpicPack:
						GameControl.game.gameData.epicPacks--;
						CardPacks[2].Setup(this);
						CardPacksNums[2].text = CardPacks[2].num.ToString();
						break;
					case CardPackType.LegendaryPack:
						GameControl.game.gameData.legendaryPacks--;
						CardPacks[3].Setup(this);
						CardPacksNums[3].text = CardPacks[3].num.ToString();
						break;
					default:
						break;
				}

				// Only three reveal slots exist, so extra earned cards are not shown. Example:
				// five earned cards reveal cards 0 to 2, and two earned cards hide slot 2.
				cardsToReveal = Mathf.Min(earned.Count, 3);

				UICardReveal card;
				int c;
				for (c = 0; c < cardsToReveal; c++) {
					card = RevealCards[c];
					card.Setup(this, GameControl.game.values.cards.GetCard(earned[c]));
					card.gameObject.SetActive(true);
				}
				for (c = cardsToReveal; c < 3; c++) {
					card = RevealCards[c];
					card.gameObject.SetActive(false);
				}
				RevealedCards.SetActive(true);
				RevealBackBG.SetActive(false);

				// The collection is refreshed one second later to include the new cards.
				DOVirtual.DelayedCall(1, GameControl.game.gameSparks.UpdateMyCards);
			} else {
				GameControl.game.uiGame.ShowAlert("Error opening pack!");
			}
		}

		/// <summary>
		/// Opens the panel and flips the cards automatically, 0.5 seconds apart: card 0 at 0
		/// seconds, card 1 at 0.5 and card 2 at 1.0.
		/// </summary>
		public void ShowDailySmarteX(List<string> earned) {
			if (earned != null && earned.Count > 0) {
				this.Open();

				cardsToReveal = Mathf.Min(earned.Count, 3);

				UICardReveal card;
				int c;
				for (c = 0; c < cardsToReveal; c++) {
					card = RevealCards[c];
					card.Setup(this, GameControl.game.values.cards.GetCard(earned[c]));
					card.gameObject.SetActive(true);

					DOVirtual.DelayedCall(0.5f * c, card.OnReveal);
				}
				for (c = cardsToReveal; c < 3; c++) {
					card = RevealCards[c];
					card.gameObject.SetActive(false);
				}
				RevealedCards.SetActive(true);
				RevealBackBG.SetActive(false);
			}
		}

		public void CardSelected(UICard card) {
			Debug.Log(card.cardData.cardID);
		}

		/// <summary>
		/// Rows are four cards wide, rounded up, so 10 cards give 3 rows. The list is rebuilt half
		/// a second after it is cleared.
		/// </summary>
		void UpdateItems() {
			cardsDataList = GameControl.game.values.cards.cardsList;
			cardList.Clear();
			DOVirtual.DelayedCall(0.5f, () => {
				int rows = Mathf.CeilToInt(cardsDataList.Count / (float)Columns);
				cardList.Create(rows, this);
			});
		}

		public override void CloseWindow() {
			base.CloseWindow();
			this.cardList.Clear();
			this.gameObject.SetActive(false);
		}

		#region IListItemPool Members

		public RecyclableListItemBase CreateItem() {
			UICardRow result = null;
			if (_poolC.Count > 0) {
				result = _poolC[0] as UICardRow;
				_poolC.RemoveAt(0);
			} else {
				GameObject obj = Object.Instantiate(CardTemplate);
				result = obj.GetComponent<UICardRow>();
			}
			return result;
		}

		/// <summary>
		/// Stored rows are moved under the hidden storage object and added to the shared static
		/// pool.
		/// </summary>
		public void StoreItem(RecyclableListItemBase item) {
			item.transform.SetParent(this._poolStorage, false);
			_poolC.Add(item);
		}

		#endregion
	}
}
