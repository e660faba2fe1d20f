/*
 * Shows a confirmation popup after a purchase by switching on one content block that matches what
 * was bought. There are two ways in: Open(string) takes a store product id, and Open(BoosterType,
 * string) takes a booster type and can also write an amount label. The field previous is shared by
 * both overloads and remembers the block that is showing, so each call first hides the block left
 * by the one before. Opening sets the animator's popup flag, and CloseWindow clears it again.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.ui.panels;
using TypeUtil = meldenex.utils.TypeUtil;

namespace meldenex.ui.panels
{
    public class UISuccesfulPurchase : UIWindow
    {
        #region Fields

        public Animator animator;

        public Button Close;

        /// <summary>
        /// Each of these GameObjects is one purchase-specific content block inside the popup; the
        /// Open overloads select and activate them, and the TextMeshPro fields next to the coin and
        /// pack blocks receive the amount text.
        /// </summary>
        public GameObject TC2;
        public GameObject TC24;
        public GameObject PB;
        public GameObject CR;
        public GameObject RK;
        public GameObject RA;
        public GameObject DX;
        public GameObject AB;
        public GameObject Gold1;
        public GameObject Gold2;
        public GameObject Gold3;
        public TextMeshProUGUI Gold1Amount;
        public TextMeshProUGUI Gold2Amount;
        public TextMeshProUGUI Gold3Amount;
        public GameObject Starter;
        public GameObject Special;
        public GameObject Special2;
        public GameObject Normal;
        public GameObject Epic;
        public GameObject Legendary;
        public TextMeshProUGUI SpecialGoldAmount;
        public TextMeshProUGUI Special2GoldAmount;
        public TextMeshProUGUI StarterGoldAmount;
        public GameObject Cola30;
        public GameObject Cola60;
        public GameObject Cola130;
        public GameObject Cola350;
        public GameObject Cola850;
        /// <summary>
        /// The block the last Open call activated. It is null until the first Open, and it is
        /// deactivated at the start of the next Open so that blocks from earlier purchases do not
        /// pile up on screen.
        /// </summary>
        private GameObject previous;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Wires the close button once, when the component awakes, so every later Open reuses the
        /// same listener.
        /// </summary>
        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
        }

        /// <summary>
        /// Maps a store product id to its block through exact string matches: three packs, ad
        /// removal and five cola amounts. No amount text is written on this path, so these blocks
        /// show whatever their own content holds.
        /// </summary>
        public void Open(string pid)
        {
            OpenWindow();
            // Hide the block from the previous purchase before choosing the new one, so only the
            // newest block is left active.
            if (previous != null)
            {
                previous.SetActive(false);
            }

            switch (pid)
            {
                case "com.dorronix.rvtih.normalpack":
                    previous = Normal;
                    break;

                case "com.dorronix.rvtih.epicpack":
                    previous = Epic;
                    break;

                case "com.dorronix.rvtih.legendarypack":
                    previous = Legendary;
                    break;

                case "com.dorronix.rvtih.removeads":
                    previous = RA;
                    break;

                case "com.dorronix.rvtih.cola30":
                    previous = Cola30;
                    break;

                case "com.dorronix.rvtih.cola60":
                    previous = Cola60;
                    break;

                case "com.dorronix.rvtih.cola130":
                    previous = Cola130;
                    break;

                case "com.dorronix.rvtih.cola350":
                    previous = Cola350;
                    break;

                case "com.dorronix.rvtih.cola850":
                    previous = Cola850;
                    break;
            }

            // The order is the chosen block, then the panel object, then the popup animation flag
            // that CloseWindow resets to false.
            previous.SetActive(true);
            gameObject.SetActive(true);
            animator.SetBool("popup", true);
        }

        /// <summary>
        /// Maps a booster type to its block. The amount text is written only for Coins1–3,
        /// SpecialPack1, SpecialPack2 and StarterPack and is ignored for the rest. For example,
        /// Open(Coins2, "500") activates Gold2 and sets Gold2Amount to "500".
        /// </summary>
        public void Open(data.BoosterType type, string amount)
        {
            OpenWindow();
            if (previous != null)
            {
                previous.SetActive(false);
            }

            switch (type)
            {
                case data.BoosterType.TimeCrystals2:
                    previous = TC2;
                    break;

                case data.BoosterType.TimeCrystals24:
                    previous = TC24;
                    break;

                case data.BoosterType.ProductionBoost:
                    previous = PB;
                    break;

                case data.BoosterType.ChangeTile:
                    previous = CR;
                    break;

                case data.BoosterType.ResetKeep:
                    previous = RK;
                    break;

                case data.BoosterType.Coins1:
                    previous = Gold1;
                    Gold1Amount.text = amount;
                    break;

                case data.BoosterType.Coins2:
                    previous = Gold2;
                    Gold2Amount.text = amount;
                    break;

                case data.BoosterType.Coins3:
                    previous = Gold3;
                    Gold3Amount.text = amount;
                    break;

                case data.BoosterType.SpecialPack1:
                    previous = Special;
                    SpecialGoldAmount.text = amount;
                    break;

                case data.BoosterType.StarterPack:
                    previous = Starter;
                    StarterGoldAmount.text = amount;
                    break;

                case data.BoosterType.SpecialPack2:
                    previous = Special2;
                    Special2GoldAmount.text = amount;
                    break;

                case data.BoosterType.AndroidBeta:
                    previous = AB;
                    break;
            }

            previous.SetActive(true);
            gameObject.SetActive(true);
            animator.SetBool("popup", true);
        }

        /// <summary>
        /// Runs the base close logic, then deactivates the panel and clears the popup flag; the
        /// block in previous is left active and is only hidden by the next Open.
        /// </summary>
        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
            animator.SetBool("popup", false);
        }

        #endregion Methods
    }
}
