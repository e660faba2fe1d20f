/*
 * Shows one card: its icon, rarity background, name, building, description, a count and an amount
 * label. The card data chooses how the amount is formatted. Setup binds the card and its provider.
 * A click on the optional select button passes this card to the provider's CardSelected.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using meldenex.data;
using meldenex.ui.building;
using meldenex.control;
using meldenex.ui.panels;
using meldenex.assets.values;
using meldenex.utils;

namespace meldenex.ui.components
{
    public class UICard : MonoBehaviour
    {
        public Button select;
        public Image Icon;
        public Image CardBG;
        public Image NoCard;
        public TextMeshProUGUI labelDescription;
        public TextMeshProUGUI labelNum;
        public TextMeshProUGUI labelBuilding;
        public TextMeshProUGUI labelType;
        public TextMeshProUGUI labelAmount;
        /// <summary>
        /// A card with no provider ignores clicks.
        /// </summary>
        public IUICardProvider uicards;
        public CardEntry cardData;

        void Awake()
        {
            // The select button is optional, so a card without it still shows but has no click
            // handler.
            if (null != select)
            {
                select.onClick.AddListener(OnClick);
            }
        }

        protected void OnClick()
        {
            if (uicards != null)
            {
                uicards.CardSelected(this);
            }
        }

        public void Setup(IUICardProvider uicards, CardEntry cardData, int num = 0)
        {
            this.uicards = uicards;
            this.cardData = cardData;
            Icon.sprite = GameControl.game.values.cards.CardEntryToSprite(cardData);
            CardBG.sprite = GameControl.game.values.cards.CardEntryToRarity(cardData);
            labelNum.text = num.ToString();

            // The NoCard overlay shows when num is 0, which is also the default when no count is
            // passed.
            NoCard.gameObject.SetActive(num == 0);
            labelDescription.text = cardData.description;
            labelBuilding.text = cardData.buildingType.ToString();
            labelType.text = GameControl.game.values.cards.CardName(cardData);

            // The boost type decides the amount format. A type not listed leaves the label's
            // previous text, which a reused card may still carry.
            switch (cardData.boostType)
            {
                case CardBoostType.QuestReward:
                case CardBoostType.QuestsXP:
                case CardBoostType.QuestRequirements:
                case CardBoostType.AreaCoins:
                case CardBoostType.AreaProduction:
                case CardBoostType.Production:
                case CardBoostType.DecreaseCost:
                case CardBoostType.ResourcesIncrease:
            case CardBoostType.Materials:
            case CardBoostType.Colonists:
                    // These types show a plain percentage, so an amount of 15 shows as "15%".
                    labelAmount.text = cardData.amount + "%";
                    break;
                case CardBoostType.Level:
                    // For Metropolis, a level card shows minutes, and 0 shows "Instant!". For
                    // other buildings it shows a multiplier such as "3x".
                    if (cardData.buildingType == BuildingType.Metropolis)
                    {
                        if (cardData.amount == 0)
                        {
                            labelAmount.text = "Instant!";
                        }
                        else
                        {
                            labelAmount.text = cardData.amount + " min";
                        }
                    }
                    else
                    {
                        labelAmount.text = cardData.amount + "x";
                    }

                    break;
                case CardBoostType.Speed:
                    labelAmount.text = "x" + cardData.amount;
                    break;
                case CardBoostType.TechEarner:
                    labelAmount.text = cardData.amount + "/Sec";
                    break;
                case CardBoostType.CoinBoost:
                    if (cardData.buildingType == BuildingType.Metropolis)
                    {
                        // The city amount counts in millions: 5 becomes 5,000,000 before
                        // formatting. The long literal keeps the product from overflowing int.
                        labelAmount.text = Formater.FormatNumber(cardData.amount * 1000000L) + "/Sec";
                    }
                    else
                    {
                        labelAmount.text = cardData.amount + "%";
                    }
                    break;
                case CardBoostType.Storage:
                    // -1 marks unlimited storage, and any other amount shows as a percentage.
                    if (cardData.amount == -1)
                    {
                        labelAmount.text = "Unlimited!";
                    }
                    else
                    {
                        labelAmount.text = cardData.amount + "%";
                    }
                    break;
                case CardBoostType.UpdateTech:
                    // The label shows the name of the type2 value instead of a number.
                    labelAmount.text = TypeUtil.GetTypeString(cardData.type2.ToString());
                    break;
                case CardBoostType.ResourcesReplenish:
                    // Replenish and teleport cards show no amount text.
                    labelAmount.text = string.Empty;
                    break;
                case CardBoostType.ResourcesUnlimited:
                    labelAmount.text = "Unlimited";
                    break;
                case CardBoostType.Time:
                    labelAmount.text = "-" + cardData.amount + " min";
                    break;
                case CardBoostType.Teleport:
                    labelAmount.text = string.Empty;
                    break;
            }
        }
    }
}
