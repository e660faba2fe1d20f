/*
 * Runs a popup that shows a first reward and offers a wheel spin for a second one. Open resets the
 * wheel and asks gameSparks whether a spin is available. OnRewardAvailable then grants the spin
 * directly when ads are removed, enables Watch Ad when an ad is loaded, or shows a countdown and
 * schedules a recheck. Collecting asks gameSparks again with the claim flag set; the returned code
 * picks one of eight wheel segments, the wheel spins there with a stepping light, and ShowReward
 * reveals the prize and refreshes the player.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    public class UIZeppelinReward : UIReward
    {
        public Sprite SpriteColas;
        public Sprite SpriteCrystal;
        public Sprite SpriteGold;

        public Animator animator;
        public RectTransform Panel;
        public UITaskReward Reward2;
        public GameObject ClickBlock;
        public GameObject Wheel;
        public GameObject Light;

        /// <summary>
        /// The number of whole turns the wheel makes before it lands on the chosen segment.
        /// </summary>
        private int fullCircles = 3;

        public void Open(string amount)
        {
            gameObject.SetActive(true);
            OpenWindow();
            animator.SetBool("popup", true);
            Reward1.label.text = amount;
            Reward2.gameObject.SetActive(false);
            ClickBlock.SetActive(false);
            Light.SetActive(false);
            Wheel.transform.rotation = Quaternion.identity;
            // Stays disabled until the availability callback decides what the button may do.
            WatchAd.interactable = false;
            GameControl.game.gameSparks.CheckZeppelinReward(false, OnRewardAvailable);
        }

        public override void OnCloseWindow()
        {
            CloseWindow();
            gameObject.SetActive(false);
            animator.SetBool("popup", false);
        }

        public void OnRewardAvailable(bool available, string reward, int elapsedLast = 0)
        {
            if (available && GameControl.game.gameData.removeAds)
            {
                GetSecondReward();
                WatchAd.interactable = false;
            }
            else if (available && AndroidAdsControl.ads.AdAvailable)
            {
                WatchAdLabel.text = "Watch Video\nTo Spin";
                WatchAd.interactable = true;
            }
            else
            {
                // With no elapsed time there is no countdown, but a recheck is still scheduled 480
                // seconds later; with elapsedLast 100, the label shows 380 seconds.
                if (elapsedLast == 0)
                {
                    WatchAdLabel.text = "Spin Not\nAvailable";
                }
                else
                {
                    WatchAdLabel.text = "Next Spin\nin " + Formater.FormatTimeSingle(480 - elapsedLast);
                }
                WatchAd.interactable = false;
                DOVirtual.DelayedCall(480 - elapsedLast, OnRefresh);
            }
        }

        private void OnRefresh()
        {
            // The recheck is skipped once the popup is closed.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            GameControl.game.gameSparks.CheckZeppelinReward(false, OnRewardAvailable);
        }

        public void GetSecondReward()
        {
            GameControl.game.gameSparks.CheckZeppelinReward(true, OnRewardCollected);
        }

        public void OnRewardCollected(bool available, string reward, int elapsedLast = 0)
        {
            int rewardIndex = 0;
            if (available)
            {
                // Each code has its own segment: 2 for crystals and 6 for colas. Any other code
                // gives gold worth 7% of cashSession on a random segment from 0 to 7 other than 2
                // and 6.
                switch (reward)
                {
                    case "TC1":
                        Reward2.icon.sprite = SpriteCrystal;
                        Reward2.label.text = "+1";
                        rewardIndex = 2;
                        break;

                    case "COLA10":
                        Reward2.icon.sprite = SpriteColas;
                        Reward2.label.text = "+10";
                        rewardIndex = 6;
                        break;

                    default:
                        Reward2.icon.sprite = SpriteGold;
                        Reward2.label.text = Formater.FormatNumber(GameControl.game.map.cashSession * .07f , true);
                        do
                        {
                            rewardIndex = Random.Range(0, 8);
                        } while (rewardIndex == 2 || rewardIndex == 6);
                        break;
                }
                // Segments are 45° wide, and the extra 5 plus 10 to 30 degrees keeps the stop
                // inside the segment. For example, 3 turns and index 2 give 1080 + 90 + 5 +
                // 10..30, which is 1185 to 1205 degrees.
                float rotation = fullCircles * 360 + rewardIndex * 45 + 5 + Random.Range(10f, 30f);
                // FastBeyond360 keeps the full turns instead of taking the shortest path;
                // ShowReward runs when the spin ends.
                Wheel.transform.DORotate(new Vector3(0, 0, rotation), 5f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad).OnComplete(ShowReward);
                // The light turns the opposite way for 4.9 seconds, ending at -1065 degrees when
                // there are 3 turns.
                DOVirtual.Float(0, -fullCircles * 355, 4.9f, OnLightTurn).SetEase(Ease.Linear);
                Light.SetActive(true);
                ClickBlock.SetActive(true);
            }
            else
            {
                Reward2.gameObject.SetActive(false);
                WatchAdLabel.text = "Not Available";
            }
        }

        private void OnLightTurn(float angle)
        {
            // Snaps the light to 21.17° steps; for example, -50 gives segment -3, which is
            // -63.51°.
            int segment = Mathf.FloorToInt(angle / 21.17f);
            Light.transform.rotation = Quaternion.Euler(0, 0, segment * 21.17f);
        }

        private void ShowReward()
        {
            Reward2.gameObject.SetActive(true);
            // Scales the reward up from zero to its current size with a bounce.
            Reward2.transform.DOScale(0, 1).From().SetEase(Ease.OutBounce);
            GameControl.game.gameSparks.UpdatePlayer();
            ClickBlock.SetActive(false);
            Light.transform.rotation = Quaternion.identity;
        }

        protected override void OnWatchAd()
        {
            // Disabled so the ad cannot be requested twice while it is showing.
            WatchAd.interactable = false;
            AndroidAdsControl.ads.ShowAd(AdRewardType.Zeppelin);
        }
    }
}
