/*
 * Drives a two-page fabricator screen: a select page of drill slots and a drill page that tracks
 * one drill under construction. Picking a slot calls StartCreate on the bound Fabricator and opens
 * the drill page. TickUpdate shows how many engineers and ingredients are still missing, and once
 * isReady is true it flashes the light and reveals Create. Create builds the drill, plays an
 * animation and returns to the select page four seconds later, while Back cancels and returns at
 * once. Setup must run before any tick or click, because those read the fabricator directly.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui
{
    public class UIFabricator : MonoBehaviour, ITickable
    {
        public GameObject SelectPage;
        public GameObject DrillPage;

        public UIFabricatorSlot[] slots;

        public TextMeshProUGUI Engineers;

        public TextMeshProUGUI Ingredients1Title;
        public Image Ingredients1Icon;
        public TextMeshProUGUI Ingredients1Quantity;

        public TextMeshProUGUI Ingredients2Title;
        public Image Ingredients2Icon;
        public TextMeshProUGUI Ingredients2Quantity;

        public TextMeshProUGUI ScreenStatus;
        public Animator lightAnimator;
        public Animator createAnimator;
        public Image Drill;
        public Button Create;
        public GameObject Waiting;
        public Button Back;

        private industry.Fabricator fabricator;
        private const string Ready = "Ready!";

        public void Awake() {
            // Always starts on the select page; Setup may switch to the drill page afterwards.
            ShowSelect();

            for (int i = 0, length = slots.Length; i < length; i++) {
                // Each slot reports the chosen resource type through drillSelected, which starts a
                // build.
                slots[i].drillSelected += OnDrillSelect;
            }
            Create.onClick.AddListener(OnCreate);
            Back.onClick.AddListener(OnCancel);
        }
        public void Setup(industry.Fabricator fabricator)
        {
            this.fabricator = fabricator;
            // A fabricator that is gathering or ready resumes on the drill page instead of the
            // selection.
            if (fabricator.isGathering || fabricator.isReady)
            {
                ShowDrill();
            } else
            {
                ShowSelect();
            }
        }

        public void TickUpdate()
        {
            if (fabricator.isGathering) {
                // The remaining count is the required amount minus what has been gathered. For
                // example, 5 required engineers and 3 gathered shows "2", and zero or less shows
                // "Ready!".
                long req = fabricator.resource.GetEngineers() - fabricator.engineers;
                if (req <= 0)
                {
                    Engineers.text = Ready;
                } else
                {
                    Engineers.text = req.ToString();
                }

                req = fabricator.resource.GetIngredient1Quantity() - fabricator.requirement1;
                if (req <= 0)
                {
                    Ingredients1Quantity.text = Ready;
                }
                else {
                    Ingredients1Quantity.text = req.ToString();
                }

                req = fabricator.resource.GetIngredient2Quantity() - fabricator.requirement2;
                if (req <= 0)
                {
                    Ingredients2Quantity.text = Ready;
                }
                else
                {
                    Ingredients2Quantity.text = req.ToString();
                }

            } else if (fabricator.isReady) {
                // In the ready state, every tick forces all three lines to "Ready!" and swaps the
                // Waiting display for the Create button.
                Engineers.text = Ready;
                Ingredients1Quantity.text = Ready;
                Ingredients2Quantity.text = Ready;
                lightAnimator.SetBool("flash", true);
                ScreenStatus.text = "Press Create!";
                Waiting.gameObject.SetActive(false);
                Create.gameObject.SetActive(true);
            }
        }

        private void OnCreate()
        {
            if (fabricator.isReady)
            {
                fabricator.CreateDrill();
                lightAnimator.SetBool("flash", false);
                createAnimator.SetBool("create", true);
                ScreenStatus.text = "Drill ready for use!";
                // Back stays disabled for the four-second delay, so the build cannot be cancelled
                // while the create animation plays.
                Back.interactable = false;
                Waiting.gameObject.SetActive(true);
                Create.gameObject.SetActive(false);
                // OnFinishCreate resets the animator, re-enables Back and returns to the select
                // page.
                DOVirtual.DelayedCall(4, OnFinishCreate);
            }
        }

        private void OnDrillSelect(ResourceType type)
        {
            // Runs before ShowDrill, so the drill page is filled only after the fabricator knows
            // which type it is building.
            fabricator.StartCreate(type);
            ShowDrill();
        }

        private void OnFinishCreate() {
            Back.interactable = true;
            createAnimator.SetBool("create", false);
            ShowSelect();
        }

        private void OnCancel()
        {
            ShowSelect();
            fabricator.CancelCreate();
        }

        private void ShowSelect() {
            SelectPage.SetActive(true);
            DrillPage.SetActive(false);
        }

        private void ShowDrill() {
            SelectPage.SetActive(false);
            DrillPage.SetActive(true);
            Ingredients1Title.text = TypeUtil.GetTypeString(fabricator.resource.GetIngredient1Type().ToString());
            Ingredients1Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(fabricator.resource.GetIngredient1Type());
            Ingredients2Title.text = TypeUtil.GetTypeString(fabricator.resource.GetIngredient2Type().ToString());
            Ingredients2Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(fabricator.resource.GetIngredient2Type());
            ScreenStatus.text = "Creating " + TypeUtil.GetTypeString(fabricator.resource.type.ToString()) + " drill!";
            Drill.sprite = GameControl.game.values.graphicAssets.GetDrill(fabricator.drillType);
            // Waiting and Create follow the fabricator state, so a build that is already ready
            // opens with Create visible.
            Waiting.gameObject.SetActive(fabricator.isGathering);
            Create.gameObject.SetActive(fabricator.isReady);
            // Fills the quantities at once instead of waiting for the next tick.
            TickUpdate();
        }
    }
}
