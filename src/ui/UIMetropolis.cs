/*
 * Drives the city panel for one Metropolis. Setup binds the city, returns to the front page and
 * calls metropolis.DataUpdated before the first repaint. TickUpdate repaints only while
 * metropolis.dataUpdated is true, rewriting every label, bar, icon and button from the city, and
 * then clears that flag so it idles until the city flags a change. Button handlers forward to
 * GameControl.game (cards, tech boost) or to the city itself (StartUpgrade), and two handlers swap
 * between the front and back pages. Tech point cost and boost text are recomputed both in Setup
 * and on every repaint.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.industry;
using meldenex.utils;

namespace meldenex.ui
{
    public class UIMetropolis : MonoBehaviour, ITickable
    {
        public Button buttonCards;
        public GameObject frontPage;
        public GameObject backPage;

        public TextMeshProUGUI title;
        public TextMeshProUGUI title2;
        public TextMeshProUGUI levelLabel;
        public TextMeshProUGUI description;
        public Image icon1;
        public TextMeshProUGUI amount1;

        public Image xpBar;
        public TextMeshProUGUI xpLabel;

        public Button upgrade;
        public TextMeshProUGUI pressedLabel;
        public TextMeshProUGUI upgradeLabel;
        public TextMeshProUGUI upgradeTime;
        public TextMeshProUGUI upgradingLabel;

        public Button cityInfo;

        public Button upgradeAds;

        public Button Boost;
        public TextMeshProUGUI Engineers;
        public TextMeshProUGUI TotalTechPoints;
        public TextMeshProUGUI TechBuyCost;
        public TextMeshProUGUI TechBoostAmount;
        public TextMeshProUGUI CityBoostAmount;
        public TextMeshProUGUI TechBuyBoost;

        public GameObject keyReward;
        public Image reward1Icon;
        public TextMeshProUGUI reward1Label;
        public TextMeshProUGUI xpReward;
        public TextMeshProUGUI TotalBoost;

        public Button back;

        /// <summary>
        /// Friendliness markers: on each repaint the first friendliness entries are enabled and the
        /// rest disabled.
        /// </summary>
        public GameObject[] relations = new GameObject[5];

        private Metropolis metropolis;

        /// <summary>
        /// Written to pressedLabel on every repaint while no upgrade runs, replacing the upgrading
        /// text that OnUpgrade sets.
        /// </summary>
        private string notEnoughXp = " Get more XP\nto upgrade city!";
        private string upgrading = "Upgrading!";

        public void Awake()
        {
            // The listener reads the metropolis field when clicked, not when registered, so it
            // opens whichever city Setup bound last.
            buttonCards.onClick.AddListener(delegate ()
            {
                GameControl.game.OpenCards(metropolis);
            });

            cityInfo.onClick.AddListener(OnCityInfo);
            back.onClick.AddListener(OnMetropolis);
            upgrade.onClick.AddListener(OnUpgrade);
            Boost.onClick.AddListener(OnBoost);
            upgradeAds.onClick.AddListener(OnAdsUpgrade);
        }

        /// <summary>
        /// Shows a rewarded ad only while an upgrade runs and an ad is ready. The button is
        /// disabled in every case, and TickUpdate re-enables it from ad availability on later
        /// repaints while the upgrade lasts.
        /// </summary>
        private void OnAdsUpgrade()
        {
            if (metropolis.upgrading && AndroidAdsControl.ads.AdAvailable)
            {
                AndroidAdsControl.ads.ShowAd(AdRewardType.MetropolisUpgrade);
            }
            upgradeAds.interactable = false;
        }

        /// <summary>
        /// Ignored while an upgrade is already running. Otherwise it starts one, switches the label
        /// and hides the button straight away instead of waiting for the next repaint.
        /// </summary>
        private void OnUpgrade()
        {
            if (!metropolis.upgrading)
            {
                metropolis.StartUpgrade();
                pressedLabel.text = upgrading;
                upgrade.gameObject.SetActive(false);
                GameControl.game.soundControl.Play(Sounds.CityUpgrade);
            }
        }

        private void OnCityInfo()
        {
            frontPage.SetActive(false);
            backPage.SetActive(true);
            GameControl.game.soundControl.Play(Sounds.GenericOpen);
        }

        private void OnMetropolis()
        {
            frontPage.SetActive(true);
            backPage.SetActive(false);
            GameControl.game.soundControl.Play(Sounds.GenericClose);
        }

        public void Setup(Metropolis metropolis)
        {
            // Resets to the front page before binding, so a panel left on the back page reopens on
            // the front.
            OnMetropolis();

            this.metropolis = metropolis;
            // Shows level immediately; TickUpdate later overwrites this label with baseLevel.
            levelLabel.text = metropolis.level.ToString();

            // Called before the first repaint of the new city, because TickUpdate returns early
            // while metropolis.dataUpdated is false.
            metropolis.DataUpdated();
            UpdateTechPoints();
        }

        public void OnBoost()
        {
            GameControl.game.BoostMetropolis(metropolis);
        }

        public void UpdateTechPoints()
        {
            double totalPoints = GameControl.game.map.techPoints;
            // GetBuyAmount picks how many boost levels to buy from the current techBoost, and
            // GetTechCost prices that many. The Boost button is enabled only when the map's tech
            // points cover the price.
            double buyCost = GameControl.game.values.GetTechCost(GameControl.game.GetBuyAmount(metropolis.techBoost), metropolis.techBoost);

            Boost.interactable = totalPoints >= buyCost;

            TotalTechPoints.text = Formater.FormatNumber(totalPoints, true);
            TechBuyCost.text = Formater.FormatNumber(buyCost, true);
            // Boost gained from the purchase, shown as a percentage: levels bought times
            // TechBoostPerLevel times 100. For example, 2 levels at 0.05 gives 10. FormatNumber
            // floors values under a million, so fractional percentages lose their decimals.
            TechBuyBoost.text = Formater.FormatNumber(GameControl.game.GetBuyAmount(metropolis.techBoost) * GameControl.game.values.TechBoostPerLevel * 100f, true) + "%";
        }

        /// <summary>
        /// Does nothing until a city is bound and has flagged new data.
        /// </summary>
        public void TickUpdate()
        {
            if (metropolis != null)
            {
                if (!metropolis.dataUpdated)
                {
                    return;
                }

                Engineers.text = metropolis.engineers.ToString();
                title.text = metropolis.name;
                title2.text = metropolis.name;
                levelLabel.text = metropolis.baseLevel.ToString();
                description.text = metropolis.task.title;

                // Ratio for the progress bar, clamped to 0..1 below. For example, 750 of 1000 xp
                // fills 0.75, and xp above the requirement still shows a full bar.
                float fill = (float)metropolis.xp / (float)metropolis.requieredXp;

                xpBar.fillAmount = Mathf.Clamp01(fill);
                xpLabel.text = Formater.FormatNumber(metropolis.xp, true) + " / " + Formater.FormatNumber(metropolis.requieredXp, true);

                // The ad button and the upgrading label are visible only during an upgrade, and
                // the ad button is interactable only while an ad is ready.
                upgradeAds.gameObject.SetActive(metropolis.upgrading);
                if (metropolis.upgrading)
                {
                    upgradeAds.interactable = AndroidAdsControl.ads.AdAvailable;
                }

                upgradingLabel.gameObject.SetActive(metropolis.upgrading);

                if (metropolis.upgrading)
                {
                    upgradeTime.text = Formater.FormatTime(metropolis.upgradeTime);
                }
                else
                {
                    pressedLabel.text = notEnoughXp;
                    // The upgrade button appears only once xp has reached requieredXp.
                    upgrade.gameObject.SetActive(metropolis.xp >= metropolis.requieredXp);
                    upgradeTime.text = string.Empty;
                }

                // The key reward is shown when the next level is either key level. For example,
                // level 4 shows it if KeyLevel1 is 5.
                keyReward.SetActive(metropolis.level + 1 == Metropolis.KeyLevel1 || metropolis.level + 1 == Metropolis.KeyLevel2);

                // A task whose resource type is NULL means no quests remain. The else branch hides
                // the ingredient and reward widgets and shows the completion text instead.
                if (metropolis.task.resourceType != ResourceType.NULL)
                {
                    icon1.gameObject.SetActive(true);
                    icon1.sprite = GameControl.game.values.resourceIcons.ResolveType(metropolis.factoryResource.ingredient1.type);

                    // Delivered amount is the total minus the quantity still outstanding. For
                    // example, quantityTotal 500 with quantity 120 left shows 380 of 500.
                    long amount = metropolis.factoryResource.ingredient1.quantityTotal - metropolis.factoryResource.ingredient1.quantity;
                    amount1.text = Formater.FormatNumber(amount, true) + "/ " + Formater.FormatNumber(metropolis.factoryResource.ingredient1.quantityTotal, true);

                    reward1Icon.gameObject.SetActive(true);
                    reward1Icon.sprite = GameControl.game.values.commonGraphicAssets.spriteGoldCoin;
                    reward1Label.text = Formater.FormatNumber(metropolis.task.cashReward, true);
                    xpReward.text = Formater.FormatNumber(metropolis.task.xpReward, true);
                }
                else
                {
                    icon1.gameObject.SetActive(false);
                    amount1.text = string.Empty;

                    reward1Icon.gameObject.SetActive(false);
                    reward1Label.text = "Quests Complete!";
                    xpReward.text = string.Empty;
                }

                // Negative friendliness is clamped to zero, which hides every marker. For example,
                // friendliness 3 enables markers 0 to 2 and disables 3 and 4.
                int activeRelations = Mathf.Max(0, metropolis.friendliness);
                for (int i = 0; i < activeRelations; i++)
                {
                    relations[i].SetActive(true);
                }
                for (int i = activeRelations; i < relations.Length; i++)
                {
                    relations[i].SetActive(false);
                }

                // Area boosts are held as fractions and shown as percentages, so 0.25 shows 25.
                TotalBoost.text = Formater.FormatNumber(metropolis.tile.area.boost * 100f, true) + "%";
                TechBoostAmount.text = Formater.FormatNumber(metropolis.tile.area.techBoost * 100f, true) + "%";
                CityBoostAmount.text = Formater.FormatNumber(metropolis.tile.area.metropolisBoost * 100f, true) + "%";
                UpdateTechPoints();

                // Cleared so that later ticks skip the repaint until the city flags another
                // change.
                metropolis.dataUpdated = false;
            }


        }

        /// <summary>
        /// Unbinds the city so TickUpdate stops repainting; the widgets keep whatever they last
        /// showed.
        /// </summary>
        public void Clear()
        {
            if (metropolis != null)
            {
                metropolis = null;
            }
        }
    }
}
