/*
 * Fills and shows a detail panel for one tech resource, which UITechTree opens when an item is
 * selected. Setup looks up the resource's icon and its values on the current map, fills in the
 * title, production, cost and money labels, and for crafted resources shows one or two ingredient
 * icons with their quantities. It finishes by activating the panel and playing the tech tree
 * sound.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.resources;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    public class UITechItemInfo : UIWindow
    {
        #region Fields

        public Image icon;
        public TextMeshProUGUI title;
        public TextMeshProUGUI produced;
        public TextMeshProUGUI cost;
        public TextMeshProUGUI moneyps;
        public Button Close;
        public GameObject Materials;
        public Image Material1;
        public Image Material2;
        public TextMeshProUGUI MaterialAmount1;
        public TextMeshProUGUI MaterialAmount2;

        private const string CostC = "Cost: ";
        private const string ProducedC = "Produced: ";
        /// <summary>
        /// The resource values last shown by Setup, read from the map's tech values for the
        /// requested type.
        /// </summary>
        private Resource value;
        #endregion Fields

        #region Methods

        private void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The type must be a key in techValues.resources, because the dictionary indexer is used
        /// directly. The production count is shown as a raw number, while cost goes through
        /// Formater.FormatNumber.
        /// </summary>
        public void Setup(ResourceType TechType)
        {
            OpenWindow();

            icon.sprite = GameControl.game.values.resourceIcons.ResolveType(TechType);
            value = GameControl.game.map.mapValues.techValues.resources[TechType];
            title.text = TypeUtil.GetTypeString(value.type.ToString());
            produced.text = ProducedC + value.baseProduction;
            cost.text = CostC + Formater.FormatNumber(value.baseCost);
            moneyps.text = Formater.FormatNumber(value.baseValue, true);

            // The ingredient area appears only for crafted resources. If a resource is not
            // crafted, the Material fields keep whatever an earlier call left in them, but they
            // stay hidden.
            Materials.gameObject.SetActive(value.crafted);
            if (value.crafted)
            {
                // Crafted resources are expected to be FactoryResource instances, which carry
                // ingredient data.
                FactoryResource f = value as FactoryResource;
                Material1.sprite = GameControl.game.values.resourceIcons.ResolveType(f.ingredient1.type);
                MaterialAmount1.text = f.ingredient1.quantity.ToString();
                // The second ingredient slot is shown only for two-ingredient recipes and is
                // hidden explicitly otherwise, so it does not carry over from a previously shown
                // item.
                if (f.doubleIngredients)
                {
                    Material2.gameObject.SetActive(true);
                    MaterialAmount2.gameObject.SetActive(true);
                    Material2.sprite = GameControl.game.values.resourceIcons.ResolveType(f.ingredient2.type);
                    MaterialAmount2.text = f.ingredient2.quantity.ToString();
                }
                else
                {
                    Material2.gameObject.SetActive(false);
                    MaterialAmount2.gameObject.SetActive(false);
                }
            }

            gameObject.SetActive(true);
            GameControl.game.soundControl.Play(Sounds.OpenTechTree);
        }

        #endregion Methods
    }
}
