/*
 * Holds the game's boost-card catalogue and turns card data into what the card UI shows. On Awake
 * it reads the CSV TextAsset row by row through fgCSVReader, parses each row into a CardEntry, and
 * stores it both in a dictionary keyed by card ID and in a list kept in row order. GetCard looks
 * entries up by ID. CardEntryToSprite, CardName and CardEntryToRarity pick an icon, a display name
 * and a background from a card's building type, boost type, amount and rarity. Every lookup
 * depends on Awake having run first, because the collections are created there.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using meldenex.control;
using meldenex.data;

namespace meldenex.assets.values
{
    /// <summary>
    /// MonoBehaviour that owns the card tables and the sprite references. Its public Sprite and
    /// TextAsset fields are serialized by Unity and filled in the Inspector, so a field left
    /// unassigned there makes the matching lookup return null.
    /// </summary>
    public class CardValues : MonoBehaviour {

        public Sprite SmartexBack;

        /// <summary>
        /// Rarity backgrounds that CardEntryToRarity returns, one per CardRarityType value it
        /// handles.
        /// </summary>
        public Sprite SmartexEpicBG;

        public Sprite SmartexLegendary;

        public Sprite SmartexMythical;

        public Sprite SmartexNormalBG;

        public Sprite SmartexRareBG;

        /// <summary>
        /// Icons for extractor, factory and warehouse cards. These are shared across those building
        /// types, so changing one changes the look of every building that maps to it.
        /// </summary>
        public Sprite SmarteXBuildingDecreaseReplenish;

        public Sprite SmarteXBuildingIncreaseResources;

        public Sprite SmarteXBuildingIncreaseStorage;

        public Sprite SmarteXBuildingMaterialRequirements;

        public Sprite SmarteXBuildingMultiplyLevel;

        public Sprite SmarteXBuildingProduction;

        public Sprite SmarteXBuildingProductionType;

        public Sprite SmarteXBuildingSellPrice;

        public Sprite SmarteXBuildingUnlimitedResources;

        public Sprite SmarteXBuildingUnlimitedStorage;

        public Sprite SmarteXBuildingUpdateCost;
        
        /// <summary>
        /// Icons for Metropolis cards, chosen in the Metropolis branch of CardEntryToSprite.
        /// </summary>
        public Sprite SmarteXCityAreaCoin;

        public Sprite SmarteXCityAreaProduction;
        
        public Sprite SmarteXCityEarnCoins;

        public Sprite SmarteXCityInstantLevel;

        public Sprite SmarteXCityLevelTime;

        public Sprite SmarteXCityMultiplyRequirements;

        public Sprite SmarteXCityReward;

        public Sprite SmarteXCityTechPoints;

        public Sprite SmarteXCityXP;

        /// <summary>
        /// Icons for launch pad cards. The instant-relaunch icon is chosen only when a Time card's
        /// amount is exactly 1440.
        /// </summary>
        public Sprite SmarteXLaunchPadInstantRelaunch;

        public Sprite SmarteXLaunchPadMultiplyReward;

        public Sprite SmarteXLaunchPadWaitTime;

        /// <summary>
        /// Icons for train cards. The storage icons here are separate from the building storage
        /// icons, even though the amount rule is the same.
        /// </summary>
        public Sprite SmarteXTrainIncreaseStorage;

        public Sprite SmarteXTrainUnlimitedStorage;

        public Sprite SmarteXTrainSpeed;

        public Sprite SmarteXTrainTeleport;

        public Sprite SmarteXTrainUpdateCost;

        /// <summary>
        /// Cached Type objects are passed to Enum.TryParse in ParseResource so each CSV row doesn't
        /// call typeof again.
        /// </summary>
        private Type buildingType = typeof(BuildingType);

        /// <summary>
        /// CSV source read once in Awake. Column 0 is the card ID, 1 the BuildingType name, 2 the
        /// CardBoostType name, 3 is passed through to CardEntry, 4 is the amount or a resource
        /// pair, and 5 is the CardRarityType name.
        /// </summary>
        public TextAsset cardData;

        private Type boostType = typeof(CardBoostType);

        /// <summary>
        /// Maps card ID to entry for GetCard. If two rows share an ID, the later row overwrites the
        /// earlier one here.
        /// </summary>
        public Dictionary<string, CardEntry> cards;

        /// <summary>
        /// Every parsed card in row order, including both copies of a duplicated ID, so its count
        /// can differ from the dictionary's.
        /// </summary>
        public List<CardEntry> cardsList;

        private string output;

        private Type rarityType = typeof(CardRarityType);

        //Type caching
        private Type enumType = typeof(ResourceType);

        /// <summary>
        /// Picks a card's icon with a nested switch, first on building type and then on boost type.
        /// The same boost type can map to different icons per building, for example Storage gives
        /// the building icons for Extractor but the train icons for Train. A building type that has
        /// no matching boost case breaks out of its switch and falls to the shared default at the
        /// end.
        /// </summary>
        public Sprite CardEntryToSprite(CardEntry card)
        {
            switch(card.buildingType)
            {
                case BuildingType.Extractor:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Production:
                            return SmarteXBuildingProduction;
                        case CardBoostType.Level:
                            return SmarteXBuildingMultiplyLevel;
                        case CardBoostType.CoinBoost:
                            return SmarteXBuildingSellPrice;
                        case CardBoostType.Storage:
                            // An amount of -1 selects the unlimited-storage icon; any other
                            // amount, including 0, gets the increase-storage icon.
                            if(card.amount == -1)
                                return SmarteXBuildingUnlimitedStorage;
                            else
                                return SmarteXBuildingIncreaseStorage;
                        case CardBoostType.DecreaseCost:
                            return SmarteXBuildingUpdateCost;
                        case CardBoostType.UpdateTech:
                            return SmarteXBuildingProductionType;
                        case CardBoostType.ResourcesIncrease:
                            return SmarteXBuildingIncreaseResources;
                        case CardBoostType.ResourcesReplenish:
                            return SmarteXBuildingDecreaseReplenish;
                        case CardBoostType.ResourcesUnlimited:
                            return SmarteXBuildingUnlimitedResources;
                    }
                    break;
                }
                // The Factory branch has no ResourcesUnlimited case, so a Factory card with that
                // boost type gets the default icon.
                case BuildingType.Factory:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Production:
                            return SmarteXBuildingProduction;
                        case CardBoostType.Level:
                            return SmarteXBuildingMultiplyLevel;
                        case CardBoostType.CoinBoost:
                            return SmarteXBuildingSellPrice;
                        case CardBoostType.Storage:
                            if(card.amount == -1)
                                return SmarteXBuildingUnlimitedStorage;
                            else
                                return SmarteXBuildingIncreaseStorage;
                        case CardBoostType.DecreaseCost:
                            return SmarteXBuildingUpdateCost;
                        case CardBoostType.Materials:
                            return SmarteXBuildingMaterialRequirements;
                    }
                    break;
                }
                case BuildingType.Warehouse:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Storage:
                            if(card.amount == -1)
                                return SmarteXBuildingUnlimitedStorage;
                            else
                                return SmarteXBuildingIncreaseStorage;
                        case CardBoostType.DecreaseCost:
                            return SmarteXBuildingUpdateCost;
                    }
                    break;
                }
                case BuildingType.LaunchPad:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Time:
                            // Only an exact amount of 1440 gives the instant icon. For example,
                            // 1439 or 2880 both get the wait-time icon.
                            if(card.amount == 1440)
                                return  SmarteXLaunchPadInstantRelaunch;
                            else
                                return SmarteXLaunchPadWaitTime;
                        case CardBoostType.Colonists:
                            return SmarteXLaunchPadMultiplyReward;
                    }
                    break;
                }
                case BuildingType.Metropolis:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.QuestReward:
                            return SmarteXCityReward;
                        case CardBoostType.QuestsXP:
                            return SmarteXCityXP;
                        case CardBoostType.QuestRequirements:
                            return SmarteXCityMultiplyRequirements;
                        case CardBoostType.Level:
                            // For Metropolis, Level is keyed on amount 0 rather than -1. An amount
                            // of 0 gives the instant-level icon and anything else gives the
                            // level-time icon.
                            if(card.amount == 0)
                                return SmarteXCityInstantLevel;
                            else
                                return SmarteXCityLevelTime;
                        case CardBoostType.CoinBoost:
                            return SmarteXCityEarnCoins;
                        case CardBoostType.TechEarner:
                            return SmarteXCityTechPoints;
                        case CardBoostType.AreaCoins:
                            return SmarteXCityAreaCoin;
                        case CardBoostType.AreaProduction:
                            return SmarteXCityAreaProduction;
                    }
                    break;
                }
                case BuildingType.Train:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Storage:
                            if(card.amount == -1)
                                return SmarteXTrainUnlimitedStorage;
                            else
                                return SmarteXTrainIncreaseStorage;
                        case CardBoostType.DecreaseCost:
                            return SmarteXTrainUpdateCost;
                        case CardBoostType.Speed:
                            return SmarteXTrainSpeed;
                        case CardBoostType.Teleport:
                            return SmarteXTrainTeleport;
                    }
                    break;
                }
            }
			// Fallback for every combination not matched above, including building types with no
			// case at all.
			return SmarteXBuildingProduction;
        }
        
        /// <summary>
        /// Returns the display name using the same building/boost/amount branching as
        /// CardEntryToSprite, so the two switches have to change together to keep a card's name and
        /// icon paired. Unmatched combinations return the enum name of the boost type instead of a
        /// fixed fallback, so they still show distinct text.
        /// </summary>
        public string CardName(CardEntry card)
        {
            switch(card.buildingType)
            {
                case BuildingType.Extractor:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Production:
                            return "Automation";
                        case CardBoostType.Level:
                            return "Computerization";
                        case CardBoostType.CoinBoost:
                            return "Advertising";
                        case CardBoostType.Storage:
                            // Same amount rule as the icon: -1 gives the unlimited-storage name,
                            // and any other value gives the regular storage name.
                            if(card.amount == -1)
                                return "Srink-O-Matic";
                            else
                                return "Logistics";
                        case CardBoostType.DecreaseCost:
                            return "Contractors";
                        case CardBoostType.UpdateTech:
                            return "Manipulator";
                        case CardBoostType.ResourcesIncrease:
                            return "Core-drill";
                        case CardBoostType.ResourcesReplenish:
                            return "Time Bubble";
                        case CardBoostType.ResourcesUnlimited:
                            return "Replicator";
                    }
                    break;
                }
                case BuildingType.Factory:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Production:
                            return "Automation";
                        case CardBoostType.Level:
                            return "Computerization";
                        case CardBoostType.CoinBoost:
                            return "Advertising";
                        case CardBoostType.Storage:
                            if(card.amount == -1)
                                return "Srink-O-Matic";
                            else
                                return "Logistics";
                        case CardBoostType.DecreaseCost:
                            return "Contractors";
                        // Factory cards with ResourcesUnlimited get a name here, but
                        // CardEntryToSprite has no matching case and gives them the default icon.
                        case CardBoostType.ResourcesUnlimited:
                            return "Replicator";
                        case CardBoostType.Materials:
                            return "Recycling";
                    }
                    break;
                }
                case BuildingType.Warehouse:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Storage:
                            if(card.amount == -1)
                                return "Srink-O-Matic";
                            else
                                return "Logistics";
                        case CardBoostType.DecreaseCost:
                            return "Contractors";
                    }
                    break;
                }
                case BuildingType.LaunchPad:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Time:
                            // Mirrors the 1440 check in CardEntryToSprite, so a Time card's name
                            // and icon switch at the same value.
                            if(card.amount == 1440)
                                return  "Golden Button";
                            else
                                return "Star Tram";
                        case CardBoostType.Colonists:
                            return "Space tourism";
                    }
                    break;
                }
                case BuildingType.Metropolis:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.QuestReward:
                            return "City Hero";
                        case CardBoostType.QuestsXP:
                            return "The Professional";
                        case CardBoostType.QuestRequirements:
                            return "Man in Need!";
                        case CardBoostType.Level:
                            // Mirrors the Metropolis amount-0 check in CardEntryToSprite.
                            if(card.amount == 0)
                                return "Mega-Builder";
                            else
                                return "Town planing";
                        case CardBoostType.CoinBoost:
                            return "Shoping Mall";
                        case CardBoostType.TechEarner:
                            return "Research Center";
                        case CardBoostType.AreaCoins:
                            return "Trade Headquarters";
                        case CardBoostType.AreaProduction:
                            return "Workforce";
                    }
                    break;
                }
                case BuildingType.Train:
                {
                    switch(card.boostType)
                    {
                        case CardBoostType.Storage:
                            if(card.amount == -1)
                                return "Compressor";
                            else
                                return "Double Decker";
                        case CardBoostType.DecreaseCost:
                            return "Modular Parts";
                        case CardBoostType.Speed:
                            return "Maglev";
                        case CardBoostType.Teleport:
                            return "Teleport Device";
                    }
                    break;
                }
            }
            // For example, an unmapped Warehouse Speed card would show "Speed".
            return card.boostType.ToString();
        }

        /// <summary>
        /// Maps rarity straight to a background sprite. Any value outside the five listed cases
        /// falls back to the normal background, the same as Normal.
        /// </summary>
        public Sprite CardEntryToRarity(CardEntry card)
        {
            switch(card.rarity)
            {
                case CardRarityType.Normal:
                    return SmartexNormalBG;
                case CardRarityType.Rare:
                    return SmartexRareBG;
                case CardRarityType.Epic:
                    return SmartexEpicBG;
                case CardRarityType.Legendary:
                    return SmartexLegendary;
                case CardRarityType.Mythical:
                    return SmartexMythical;
                default:
                    return SmartexNormalBG;
            }

        }

        /// <summary>
        /// Builds fresh collections, then hands the CSV text to fgCSVReader with ParseResource as
        /// the per-row callback. The collections must exist before loading starts, because the
        /// callback writes into them.
        /// </summary>
        private void Awake() {
            cards = new Dictionary<string, CardEntry>();
            cardsList = new List<CardEntry>();
            fgCSVReader.LoadFromString(cardData.text, ParseResource);
        }

        /// <summary>
        /// The ContainsKey check means an unknown ID is logged through GameSparks and yields
        /// default(CardEntry) instead of a KeyNotFoundException. Callers have to handle that
        /// default result. A null cardID still throws, because Dictionary rejects null keys.
        /// </summary>
        public CardEntry GetCard(string cardID)
        {
            if (!cards.ContainsKey(cardID))
            {
                GameControl.game.gameSparks.LogError("Invalid Card ID", cardID);
                return default(CardEntry);
            }
            return cards[cardID];
        }

        /// <summary>
        /// Parses one CSV row into a CardEntry and adds it to both collections. Every card except
        /// UpdateTech uses column 4 as an integer amount and stores ResourceType.NULL for both
        /// resource slots. UpdateTech cards instead read column 4 as two comma-separated
        /// ResourceType names and store 0 as the amount.
        /// </summary>
        private void ParseResource(int line_index, List<string> line)
        {
            // Enum.TryParse matches the enum member name given in the column text, using the cached
            // Type fields; a name it does not know leaves the column null and the row is skipped.
            BuildingType? building = Enum.TryParse(buildingType, line[1], out object parsedBuilding) ? (BuildingType?)parsedBuilding : null;
            CardBoostType? boost = Enum.TryParse(boostType, line[2], out object parsedBoost) ? (CardBoostType?)parsedBoost : null;
            CardRarityType? rarity = Enum.TryParse(rarityType, line[5], out object parsedRarity) ? (CardRarityType?)parsedRarity : null;
            if(building != null && boost != null && rarity != null){
                // The try covers amount conversion, resource parsing and construction. A
                // non-numeric column 4, or an UpdateTech column 4 without a comma, throws here,
                // gets logged, and the row is skipped without touching either collection.
                try
                {
                    CardEntry newCard;
                    if(boost != CardBoostType.UpdateTech)
                    {
                        newCard = new CardEntry(line[0], building.Value, boost.Value, line[3], Convert.ToInt32(line[4]), rarity.Value, ResourceType.NULL, ResourceType.NULL);
                        // The dictionary indexer rather than Add is used, so a duplicate ID
                        // replaces the earlier entry instead of throwing.
                        cards[newCard.cardID] = newCard;
                        cardsList.Add(newCard);
                    }
                    else if(boost == CardBoostType.UpdateTech)
                    {
                        // With a column 4 of the form "X,Y", the two parts become the first and
                        // second resource. Parts after the second are ignored, and a single part
                        // makes resources[1] throw.
                        string[] resources = line[4].Split(',');
                        ResourceType first = (ResourceType)Enum.Parse(enumType, resources[0]);
                        ResourceType second = (ResourceType)Enum.Parse(enumType, resources[1]);
                        newCard = new CardEntry(line[0], building.Value, boost.Value, line[3], 0, rarity.Value, first, second);
                        cards[newCard.cardID] = newCard;
                        cardsList.Add(newCard);
                    }
                }
                catch (Exception ex)
                {
                    // The log holds the card ID from column 0 and the stack trace; the exception
                    // message is not included.
                    Debug.LogError("Cant create card: " + line[0] + " - " + ex.StackTrace);
                }
            }
        }
    }
}
