/*
 * Models a launch pad building that never produces anything. It only stores delivered vehicles as
 * a count and records when the last launch happened. The constructor picks, per planet, the single
 * vehicle type the pad accepts and marks both snapshot kinds dirty. Cards either replace
 * launchBoost or move lastLaunch back in time, and ReduceLaunchTime and SetLaunchDate rewrite
 * lastLaunch and flag the static snapshot. Serialize caches pipe-separated strings and rebuilds
 * one only when its dirty flag is set. Deserialize reads the same field positions back and sets
 * both flags again.
 */
using System;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.cards;
using meldenex.resources;

namespace meldenex.industry {
    public class LaunchPad : FactoryBuilding {
        /// <summary>
        /// Count of delivered vehicles; AddResource raises it and the dynamic snapshot stores it.
        /// </summary>
        public long rockets;

        /// <summary>
        /// Percent taken from a Colonists card while one is active, 1 otherwise.
        /// </summary>
        public float launchBoost;
        /// <summary>
        /// Starts one day back; Time cards and ReduceLaunchTime push it further into the past, and
        /// SetLaunchDate resets it relative to now.
        /// </summary>
        public DateTime lastLaunch;

        private string stringData;
        private string stringDynamicData;

        public LaunchPad(Tile tile) : base(tile, new FactoryResource(ResourceType.NULL)) {
            type = BuildingType.LaunchPad;
            name = "LaunchPad";

            // Planets not listed skip SetIngredients, so the ingredient stays as the base
            // constructor received it.
            switch (tile.area.map.planet) {
                case Planet.Earth:
                    // The amount is int.MaxValue, in line with CraftingRequiredAmount, which
                    // reports long.MaxValue for the vehicle types.
                    factoryResource.SetIngredients(ResourceType.Rocket, int.MaxValue);
                    break;
                case Planet.Mars:
                    factoryResource.SetIngredients(ResourceType.Freighter, int.MaxValue);
                    break;
                case Planet.Asteroids:
                    factoryResource.SetIngredients(ResourceType.GenerationShip, int.MaxValue);
                    break;
            }

            // Backdating by one day gives the same starting point that SetLaunchDate uses for a
            // 1440-minute Time card.
            lastLaunch = DateTime.Now - TimeSpan.FromDays(1);
            launchBoost = 1;
            baseLevel = 1;
            level = 1;

            resourceTypes = new System.Collections.Generic.List<ResourceType> {
                factoryResource.ingredient1.type
            };

            // Both flags are set so the first Serialize calls build their strings instead of
            // returning the unset caches.
            DataChanged(SerializeType.Static);
            DataChanged(SerializeType.Dynamic);
        }

        public override bool HasProductionType(ResourceType type) {
            return false;
        }

        public override void UpdateValues() {
        }

        public override void Produce() {
        }

        public override void TickUpdate() {
        }

        public override void IncreaseLevel(int buyAmount) {
        }

        /// <summary>
        /// Sets card and hasCard itself instead of calling the base method. A Time card shifts
        /// lastLaunch back by its amount in minutes, so amount 30 moves it 30 minutes earlier.
        /// </summary>
        public override void ActivateCard(Card card) {
            this.card = card;
            hasCard = true;

            if (card.cardData.boostType == CardBoostType.Colonists) {
                launchBoost = card.percent;
            } else if (card.cardData.boostType == CardBoostType.Time) {
                lastLaunch -= TimeSpan.FromMinutes(card.cardData.amount);
            }
        }

        /// <summary>
        /// Only the Colonists boost is undone; any shift a Time card made to lastLaunch stays in
        /// place.
        /// </summary>
        public override void DeactivateCard(Card card) {
            if (card.cardData.boostType == CardBoostType.Colonists) {
                launchBoost = 1;
            }

            this.card = null;
            hasCard = false;
        }

        /// <summary>
        /// Moves lastLaunch earlier by the given seconds; for example, 90 makes the time since
        /// launch 90 seconds longer. It flags static data because lastLaunch is part of that
        /// snapshot.
        /// </summary>
        public void ReduceLaunchTime(int seconds) {
            lastLaunch -= TimeSpan.FromSeconds(seconds);
            DataChanged(SerializeType.Static);
        }

        /// <summary>
        /// Records a launch now, then backdates it by an active Time card's minutes, so a 60-minute
        /// card leaves an hour already elapsed. The 1440-minute case takes its own branch but lands
        /// on the same one-day offset.
        /// </summary>
        public void SetLaunchDate() {
            if (hasCard) {
                if (card.cardData.boostType == CardBoostType.Time) {
                    if (card.cardData.amount == 1440) {
                        //One Day minus to make it 100%
                        lastLaunch = DateTime.Now - TimeSpan.FromDays(1);
                    } else {
                        lastLaunch = DateTime.Now - TimeSpan.FromMinutes(card.cardData.amount);
                    }
                } else {
                    lastLaunch = DateTime.Now;
                }
            } else {
                lastLaunch = DateTime.Now;
            }

            DataChanged(SerializeType.Static);
        }

        public override void SetWarning(WarningType type) {
        }

        /// <summary>
        /// Any of the three vehicle types counts, whichever one the planet set as the ingredient;
        /// all other types are ignored.
        /// </summary>
        public override void AddResource(ResourceType type, long amount) {
            if (type == ResourceType.Rocket || type == ResourceType.Freighter || type == ResourceType.GenerationShip) {
                rockets += amount;
                DataChanged(SerializeType.Dynamic);
            }
        }

        /// <summary>
        /// Vehicle types report long.MaxValue, so the requirement never reaches zero; every other
        /// type needs 0.
        /// </summary>
        public override long CraftingRequiredAmount(ResourceType type) {
            if (type == ResourceType.Rocket || type == ResourceType.Freighter || type == ResourceType.GenerationShip) {
                return long.MaxValue;
            }

            return 0;
        }

        /// <summary>
        /// Static layout is id|tileId|lastLaunch ticks|cardID or "0", and dynamic layout is
        /// id|rockets. When nothing changed, the cached string from the last build is returned.
        /// </summary>
        public override void Serialize(SerializeType stype, out object data) {
            data = null;

            if (stype == SerializeType.Static) {
                if (changedData) {
                    // Starting from string.Empty turns each + into string concatenation, so '|' is
                    // appended as text rather than added to id as a number.
                    stringData = string.Empty + id + '|' + tile.id + '|' + lastLaunch.Ticks;

                    stringData += '|' + (hasCard ? card.cardData.cardID : "0");

                    changedData = false;
                }

                data = stringData;
            }
            else if (stype == SerializeType.Dynamic) {
                if (changedDataDyn) {
                    stringDynamicData = string.Empty + id + '|' + rockets;

                    changedDataDyn = false;
                }

                data = stringDynamicData;
            }
        }

        /// <summary>
        /// Expects data already split on '|' into a string[]. parts[1], the tile id, is not read
        /// here.
        /// </summary>
        public override void Deserialize(object data, SerializeType type) {
            if (type == SerializeType.Static) {
                string[] parts = data as string[];

                id = Convert.ToInt32(parts[0]);

                lastLaunch = new DateTime(Convert.ToInt64(parts[2]));

                string cardID = parts[3];

                // A stored card id other than "0" is handed to the game's card collection to be
                // activated again.
                if (cardID != "0") {
                    GameControl.game.cards.ActivateCard(this, cardID);
                }

                // Raises IDCOUNT past the loaded id; for example, loading id 41 while IDCOUNT is
                // 10 sets it to 42.
                if (id >= IDCOUNT) {
                    IDCOUNT = id + 1;
                }
            }
            else if (type == SerializeType.Dynamic) {
                string[] parts = data as string[];

                rockets = Convert.ToInt64(parts[1]);
            }

            // Both snapshots are flagged so the next Serialize rebuilds them from the loaded
            // values.
            changedData = true;
            changedDataDyn = true;
        }
    }
}
