/*
 * Runs the in-game shop window, which is one scroll view holding sections for boosters, packs,
 * daily card, coins and cola. Awake wires each button to either a real-money purchase by product
 * name or a cola-priced booster. It also locates the scroll view's mask, which CenterOnItem uses
 * as its anchor. Open shows the window, fills the gold amounts from session earnings, loads prices
 * and scrolls to the requested section. SetupDaily starts the daily card countdown, and TickUpdate
 * decrements it on each call. Both purchase paths refuse to run while offline.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    /// <summary>
    /// Open must run after Awake, because CenterOnItem relies on the scroll and mask transforms
    /// that Awake stores.
    /// </summary>
    public class UIStore : UIVisible, ITickable
    {
        //ScrollRect
        public ScrollRect mScrollRect;
        public Button     close;
        public TMPro.TextMeshProUGUI colaAmount;
        public Button smallBuyCola;
        public GameObject removeAdsBooster;

        public GameObject starterPackPanel;
        
        public RectTransform boosters;
        public RectTransform packs;
        public RectTransform smarteX;
        public RectTransform daily;
        public RectTransform coins;
        public RectTransform cola;

        //buttons
        public Button showBoosters;
        public Button showPacks;
        public Button showSmarteX;
        public Button showDaily;
        public Button showCoins;
        public Button showBuycola;

        public TextMeshProUGUI BoostAmount;
        
        public TextMeshProUGUI  BuyBoostCost;
        public Button           BuyBoost;

        public TextMeshProUGUI  BuyCrystals2Cost;
        public Button           BuyCrystals2;

        public TextMeshProUGUI  BuyCrystals24Cost;
        public Button           BuyCrystals24;

        public TextMeshProUGUI  BuyChangeTileCost;
        public Button           BuyChangeTile;

        public TextMeshProUGUI  BuyResetCost;
        public Button           BuyReset;

        public TextMeshProUGUI  BuyRemoveAdsCost;
        public Button           BuyRemoveAds;

        public TextMeshProUGUI starterPackGold;
        public Button starterPack;
        public TextMeshProUGUI starterPackCost;
        public TextMeshProUGUI StarterCountDown;

        public TextMeshProUGUI  specialPackGold1;
        public Button           specialPack1;
        public TextMeshProUGUI  specialPack1Cost;

        public TextMeshProUGUI  specialPackGold2;
        public Button           specialPack2;
        public TextMeshProUGUI  specialPack2Cost;

        public Button           NormalPack;
        public TextMeshProUGUI  NormalPackCost;

        public Button           EpicPack;
        public TextMeshProUGUI  EpicPackCost;

        public Button           LegendaryPack;
        public TextMeshProUGUI  LegendaryPackCost;

        public UICard           DailyCardInfo;
        public Button           DailyCard;
        public TextMeshProUGUI  DailyCardCost;
        public TextMeshProUGUI  DailyCountDown;

        public TextMeshProUGUI  cointext1;
        public Button           coin1;
        public TextMeshProUGUI  coin1Cost;

        public TextMeshProUGUI  cointext2;
        public Button           coin2;
        public TextMeshProUGUI  coin2Cost;

        public TextMeshProUGUI  cointext3;
        public Button           coin3;
        public TextMeshProUGUI  coin3Cost;

        public Button           cola1;
        public TextMeshProUGUI  cola1Cost;

        public Button           cola2;
        public TextMeshProUGUI  cola2Cost;

        public Button           cola3;
        public TextMeshProUGUI  cola3Cost;

        public Button           cola4;
        public TextMeshProUGUI  cola4Cost;

        public Button           cola5;
        public TextMeshProUGUI  cola5Cost;

        /// <summary>
        /// Hidden from the inspector and only assignable from code.
        /// </summary>
        [HideInInspector]
        public double CoinAmount1;
        [HideInInspector]
        public double CoinAmount2;
        [HideInInspector]
        public double CoinAmount3;

        /// <summary>
        /// Set only on Android, after a pass over the store products finds no product priced at
        /// "$0.01". While it is false, each Open reloads the cola prices and product prices.
        /// </summary>
        bool storePrices = false;


        RectTransform           maskTransform;
        RectTransform           mScrollTransform;
        RectTransform           mContent;

        /// <summary>
        /// Filled by SetupDaily. While cardTime is positive, TickUpdate counts it down and keeps
        /// the daily card purchasable.
        /// </summary>
        long                    cardTime = 0;
        string                  cardID;

        void Awake()
        {
            // Setup the close button
            close.onClick.AddListener(CloseWindow);

            // All section buttons reopen the same window and only change which section is scrolled
            // into view. The small cola button leads to the same section as the main cola button.
            showBoosters.onClick.AddListener(()  => { Open(ShopPage.Boosters); });
            showPacks.onClick.AddListener(()     => { Open(ShopPage.Packs); });
            showSmarteX.onClick.AddListener(()   => { Open(ShopPage.SmarteX); });
            showDaily.onClick.AddListener(()     => { Open(ShopPage.DailyX); });
            showCoins.onClick.AddListener(()     => { Open(ShopPage.Coins); });
            showBuycola.onClick.AddListener(()   => { Open(ShopPage.Cola); });
            smallBuyCola.onClick.AddListener(()  => { Open(ShopPage.Cola); });

            SetupBoosters();
            SetupPacks();
            SetupCoins();
            SetupCola();

            mScrollTransform             = mScrollRect.transform as RectTransform;
            mContent                     = mScrollRect.content;
            // Searches child objects, inactive ones included, for a Mask first and falls back to a
            // RectMask2D. The mask's rect becomes the point that CenterOnItem aligns sections
            // against.
            if (maskTransform == null)
            {
                Mask mask = GetComponentInChildren<Mask>(true);
                if (mask)
                {
                    maskTransform           = mask.rectTransform;
                }
                if (maskTransform == null)
                {
                    RectMask2D mask2D       = GetComponentInChildren<RectMask2D>(true);
                    if (mask2D)
                    {
                        maskTransform       = mask2D.rectTransform;
                    }
                }
            }

        }

        public void Open(ShopPage page = ShopPage.Boosters)
        {
            // The object is activated before OpenWindow and before the layout and scroll
            // calculations, so those run on an active hierarchy.
            gameObject.SetActive(true);

            OpenWindow();
            UpdateBoostAmount();

            double earningsSession = GameControl.game.map.cashSession;
            // Each gold label is a fixed multiple of this session's earnings. For example, session
            // earnings of 1000 show 50000 for the first coin offer and 125000 for the starter
            // pack.
            specialPackGold1.text = (earningsSession * 234).FormatNumber(true);
            specialPackGold2.text = (earningsSession * 645).FormatNumber(true);
            cointext1.text  = (earningsSession * 50).FormatNumber(true);
            cointext2.text  = (earningsSession * 700).FormatNumber(true);
            cointext3.text  = (earningsSession * 2000).FormatNumber(true);
            starterPackGold.text  = (earningsSession * 125).FormatNumber(true);
            GameControl.game.gameSparks.UpdateDailySmarteX();

            // Owning the ad removal hides both that booster and the starter pack, even while an
            // offer is running. Otherwise the starter pack is shown only while an offer runs.
            if (GameControl.game.gameData.removeAds)
            {
                removeAdsBooster.gameObject.SetActive(false);
                starterPackPanel.SetActive(false);
            }
            else if (GameControl.game.gameData.offerRunning)
            {
                starterPackPanel.SetActive(true);
            }
            else
            {
                starterPackPanel.SetActive(false);
            }

            // The starter pack panel may just have been toggled. One second later, the layout two
            // levels above it is marked for rebuild so the sections are laid out again.
            DOVirtual.DelayedCall(1f,delegate
            {
                var mLayoutRect = starterPackPanel.transform.parent.parent as RectTransform;

                LayoutRebuilder.MarkLayoutForRebuild(mLayoutRect);
            });
            
            
            // Only the vertical scroll position is animated to the chosen section. A page outside
            // these cases leaves the scroll where it is.
            switch (page)
            {
                case ShopPage.Boosters:  CenterOnItem(boosters); break;
                case ShopPage.Packs:     CenterOnItem(packs); break;
                case ShopPage.Coins:     CenterOnItem(coins); break;
                case ShopPage.Cola:      CenterOnItem(cola); break;
                case ShopPage.SmarteX:   CenterOnItem(smarteX); break;
                case ShopPage.DailyX:    CenterOnItem(daily); break;
            }

            colaAmount.text = GameControl.game.gameData.cola.ToString();

            //Prices can only be updated the first time on android, because we cache them
            if (!storePrices)
            {
                // The cola costs come from the game's own values. They are rewritten on every Open
                // until storePrices becomes true.
                BuyBoostCost.text       = GameControl.game.values.GetColaPrice(BoosterType.ProductionBoost).ToString();
                BuyCrystals2Cost.text   = GameControl.game.values.GetColaPrice(BoosterType.TimeCrystals2).ToString();
                BuyCrystals24Cost.text  = GameControl.game.values.GetColaPrice(BoosterType.TimeCrystals24).ToString();
                BuyChangeTileCost.text  = GameControl.game.values.GetColaPrice(BoosterType.ChangeTile).ToString();
                BuyResetCost.text       = GameControl.game.values.GetColaPrice(BoosterType.ResetKeep).ToString();

                coin1Cost.text          = GameControl.game.values.GetColaPrice(BoosterType.Coins1).ToString();
                coin2Cost.text          = GameControl.game.values.GetColaPrice(BoosterType.Coins2).ToString();
                coin3Cost.text          = GameControl.game.values.GetColaPrice(BoosterType.Coins3).ToString();

                // Update the store if we're on android - don't for testing in the unity editor!
                if (GameControl.game.gameSparks.platform.type == PlatformType.Android)
                {
                    var products = AndroidControl.android.products;

                    storePrices = true;

                    // A matching product id writes its localized price into the corresponding
                    // label. Ids without a case are ignored, and any product priced at "$0.01"
                    // clears storePrices so the next Open reads every price again.
                    foreach (var prod in products)
                    {
                        if (prod.metadata.localizedPriceString == "$0.01") storePrices = false;
                        else
                        switch (prod.definition.id)
                        {
                            case "com.dorronix.rvtih.cola30"        : cola1Cost.text        = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.cola60"        : cola2Cost.text        = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.cola130"       : cola3Cost.text        = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.cola350"       : cola4Cost.text        = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.cola850"       : cola5Cost.text        = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.specialpack1"  : specialPack1Cost.text = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.specialpack2"  : specialPack2Cost.text = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.normalpack"    : NormalPackCost.text   = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.epicpack"      : EpicPackCost.text     = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.legendarypack" : LegendaryPackCost.text = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.dailysmartex"  : DailyCardCost.text    = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.starter"       : starterPackCost.text  = prod.metadata.localizedPriceString; break;
                            case "com.dorronix.rvtih.removeads"     : BuyRemoveAdsCost.text  = prod.metadata.localizedPriceString; break;

                        }
                    }
                }
            }

        }

        public void SetupDaily(long time, string card)
        {
            // Subtracts the given time from a fixed total and divides by 1000. For example, a time
            // of 28,400,000 yields 100 as the starting count.
            cardTime           = (28500000 - time)/1000;
            cardID             = card;

            // Shows the card when the info widget is assigned. The countdown labels are then
            // refreshed at once instead of waiting for the next tick.
            if (DailyCardInfo != null) DailyCardInfo.Setup(null, GameControl.game.values.cards.GetCard(card));
            
            TickUpdate();
        }

        public void TickUpdate()
        {
            // Each call takes one from the count and hides the daily card button once it reaches
            // zero, showing "-" instead of a time.
            if (cardTime > 0)
            {
                cardTime--;
                DailyCountDown.text = cardTime.FormatTime();
                DailyCard.gameObject.SetActive(true);
            }
            else
            {
                DailyCountDown.text = "-";
                DailyCard.gameObject.SetActive(false);
            }

            if (GameControl.game.gameData.offerRunning)
            {
                // Copies the starter offer countdown from the main game UI label instead of
                // keeping its own timer.
                StarterCountDown.text = GameControl.game.uiGame.starterPackSpecialCountDown.text;
            }
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }

        public void UpdateBoostAmount()
        {
            // Skips the update when the label is unassigned or the game data is not loaded yet.
            // This keeps it safe to call before the store has been opened.
            if (BoostAmount != null && GameControl.game.gameData != null)
            {
                BoostAmount.text = GameControl.game.gameData.boostMultiplier + "x";
            }
        }

        public void UpdateDailyTime()
        {
            if (BoostAmount != null && GameControl.game.gameData != null)
            {
                BoostAmount.text = GameControl.game.gameData.boostMultiplier + "x";
            }
        }

        void SetupCola()
        {
            // The item names passed here match the endings of the product ids that Open uses for
            // the price labels.
            cola1.onClick.AddListener(()    => { PurchaseItem("cola30"); });
            cola2.onClick.AddListener(()    => { PurchaseItem("cola60"); });
            cola3.onClick.AddListener(()    => { PurchaseItem("cola130"); });
            cola4.onClick.AddListener(()    => { PurchaseItem("cola350"); });
            cola5.onClick.AddListener(()    => { PurchaseItem("cola850"); });
        }

        void SetupPacks()
        {
            NormalPack.onClick.AddListener(()   => { PurchaseItem("normalpack"); });
            EpicPack.onClick.AddListener(()     => { PurchaseItem("epicpack"); });
            LegendaryPack.onClick.AddListener(()=> { PurchaseItem("legendarypack"); });
            DailyCard.onClick.AddListener(()    => { PurchaseItem("dailysmartex"); });
            specialPack1.onClick.AddListener(() => { PurchaseItem("specialpack1"); });
            specialPack2.onClick.AddListener(() => { PurchaseItem("specialpack2"); });
            starterPack.onClick.AddListener(()  => { PurchaseItem("starter"); });
        }

        void SetupCoins()
        {
            // Coins are bought with cola through OnBuyBooster, not through the platform store, so
            // their prices come from GetColaPrice.
            coin1.onClick.AddListener(()    => { OnBuyBooster(BoosterType.Coins1); });
            coin2.onClick.AddListener(()    => { OnBuyBooster(BoosterType.Coins2); });
            coin3.onClick.AddListener(()    => { OnBuyBooster(BoosterType.Coins3); });
        }

        void SetupBoosters()
        {
            BuyBoost.onClick.AddListener(()         => { OnBuyBooster(BoosterType.ProductionBoost); });
            BuyCrystals2.onClick.AddListener(()     => { OnBuyBooster(BoosterType.TimeCrystals2); });
            BuyCrystals24.onClick.AddListener(()    => { OnBuyBooster(BoosterType.TimeCrystals24); });
            BuyChangeTile.onClick.AddListener(()    => { OnBuyBooster(BoosterType.ChangeTile); });
            BuyReset.onClick.AddListener(()         => { OnBuyBooster(BoosterType.ResetKeep); });
            // Removing ads is the only booster bought with real money, so it goes through
            // PurchaseItem instead of OnBuyBooster.
            BuyRemoveAds.onClick.AddListener(()     => { PurchaseItem("removeads"); });
        }
        

        void PurchaseItem(string item)
        {
            //extra save
            if (!GameSparksControl.isOnline)
            {
                GameControl.game.uiGame.ShowAlert(GameControl.game.gameSparks.offlineIcon, "You need to be online to use The Shop!");
                return;
            }

            // On any platform other than Android, an online tap does nothing.
            if (GameControl.game.gameSparks.platform.type == PlatformType.Android)
            {
                AndroidControl.android.PurchaseItem(item);
            }
        }

        void OnBuyBooster(BoosterType booster)
        {
            //extra save
            if (!GameSparksControl.isOnline)
            {
                GameControl.game.uiGame.ShowAlert(GameControl.game.gameSparks.offlineIcon, "You need to be online to use The Shop!");
                return;
            }

            // Buys only when the cola balance covers the price; an equal balance is enough. A
            // successful buy closes the shop, and a shortfall shows the not-enough-cola notice
            // while the window stays open.
            if (GameControl.game.values.GetColaPrice(booster) <= GameControl.game.gameData.cola)
            {
                GameControl.game.BuyBooster(booster);

                CloseWindow();
            }
            else
            {
                GameControl.game.uiGame.OnNotEnoughCola();
            }
        }
        #region ScrollViews
        //passing a little bit malus because the side margin was too small for symmetrical scrolling
        private void CenterOnItem(RectTransform target)
        {
            // The section's reference point and the mask's reference point are both converted into
            // scroll view local space. Their difference is how far the content must move to line
            // them up, and 50 is added to the section's height first.
            Vector3 itemCenterPositionInScroll      = GetWorldPointInWidget(mScrollTransform, GetWidgetWorldPoint(target));
            itemCenterPositionInScroll.y           += 50;

            Vector3 targetPositionInScroll          = GetWorldPointInWidget(mScrollTransform, GetWidgetWorldPoint(maskTransform));


            Vector3 difference                      = targetPositionInScroll - itemCenterPositionInScroll;

            difference.z        = 0f;




            // If content is centered no correction
            if (!mScrollRect.horizontal)
            {
                // An axis the scroll view cannot move on contributes no offset.
                difference.x    = 0f;
            }

            if (!mScrollRect.vertical)
            {
                difference.y    = 0f;
            }

            // Divides the offset by the scrollable extent, which is content size minus viewport
            // size, to turn it into a normalized position. For example, an offset of 200 with
            // content 2200 and viewport 1200 is 0.2, which moves a normalized y of 0.5 to 0.3.
            Vector2 normalizedDifference            = new Vector2(
                difference.x / (mContent.rect.size.x - mScrollTransform.rect.size.x),
                difference.y / (mContent.rect.size.y - mScrollTransform.rect.size.y));

            Vector2 newNormalizedPosition           = mScrollRect.normalizedPosition - normalizedDifference;
            // Unless movement is unrestricted, the target is clamped to 0 to 1 so the tween cannot
            // scroll past either end.
            if (mScrollRect.movementType != ScrollRect.MovementType.Unrestricted)
            {
                newNormalizedPosition.x             = Mathf.Clamp01(newNormalizedPosition.x);
                newNormalizedPosition.y             = Mathf.Clamp01(newNormalizedPosition.y);
            }

            // Only the y component is tweened, over 0.6 seconds.
            mScrollRect.DOVerticalNormalizedPos(newNormalizedPosition.y, 0.6f);

            GameControl.game.soundControl.Play(Sounds.GenericBeep);
        }

        private Vector3 GetWidgetWorldPoint(RectTransform target)
        {
            // Offsets the point upward by the target's full rect height, measured from its local
            // position.
            Vector3 middlePoint                     = new Vector3(0f, target.rect.size.y);

            Vector3 targetCenterPositionInScroll    = target.localPosition + middlePoint;

            // The point is in the parent's space because localPosition is relative to the parent,
            // so the parent's transform converts it to world space.
            return target.parent.TransformPoint(targetCenterPositionInScroll);
        }

        //    returns coordinate in format of ScrollRect local coordinates
        //    ScrollRect have to be parent of the widget
        Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
        {
            // Turns a world point into the local space of the given transform.
            return target.InverseTransformPoint(worldPoint);
        }

        #endregion

    }

}
