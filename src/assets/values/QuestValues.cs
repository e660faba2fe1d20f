/*
 * Loads quest titles and the quest order from two CSV text assets when the component wakes, then
 * answers quest queries: the title for a resource, a random unlocked resource for a new quest, the
 * XP needed for a level and upgrade times. Every lookup depends on Awake having run first, because
 * the dictionary and the order list are created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using meldenex.data;

namespace meldenex.assets.values {
	public struct QuestTypeQuantity {
		public ResourceType type;
		public int quantity;

		public QuestTypeQuantity(ResourceType type, int quantity) {
			this.type = type;
			this.quantity = quantity;
			// A zero or negative quantity falls back to 10, so an order row of Ice with 0 becomes
			// Ice with 10.
			if(this.quantity <= 0) this.quantity = 10;
		}
	}

	public struct QuestEntry {
		public ResourceType type;
		public string title;
		public string shortTitle;

		public QuestEntry(ResourceType type, string title, string shortTitle) {
			this.type = type;
			this.title = title;
			this.shortTitle = shortTitle;
		}
	}

	public class QuestValues : MonoBehaviour {
		public TextAsset questData; //Assigned in the inspector
		public TextAsset questOrderData; //Assigned in the inspector

		public List<QuestTypeQuantity> questsOrder;

		private QuestEntry nullEntry;

		private Dictionary<ResourceType, QuestEntry> quests;

		private int LevelXP = 1000;
		private int[] UpgradeTime = new int[] { 0, 15, 30, 60, 5 * 60, 20 * 60, 40 * 60, 3800, 90 * 60, 120 * 60, 180 * 60};
		
		private Type enumType = typeof(ResourceType);

		private void Awake() {
			Debug.Log("Creating Quest values");
			quests = new Dictionary<ResourceType, QuestEntry>();

			fgCSVReader.LoadFromString(questData.text, ParseResource);
			questsOrder = new List<QuestTypeQuantity>();
			fgCSVReader.LoadFromString(questOrderData.text, ParseResourceOrder);
			// Added after both files are parsed, so it replaces any NULL row from the data.
			// GetEntry also returns it for any type that has no quest.
			nullEntry = new QuestEntry(ResourceType.NULL,
				"Quests complete, unlock a new area to get a new set of quests!", "Quests Complete");
			quests[ResourceType.NULL] = nullEntry;
		}

		public ResourceType GetRandomTypeBasedOnLevel(MapValues mapValues, int level, MetropolisQuestsType questsType, ResourceType previousTaskType = ResourceType.NULL) {
			var type = ResourceType.NULL;
			// With no resources unlocked, UpdateUnlocked(1) is called before any pick is made.
			if(mapValues.unlockedResourcesCount == 0) mapValues.UpdateUnlocked(1);
			do {
				type = GetRandomTypeBasedOnTechLevel(mapValues, level, questsType, previousTaskType);
				if(type == ResourceType.NULL) level--;
			} while (type == ResourceType.NULL);
			return type;
		}

		private ResourceType GetRandomTypeBasedOnTechLevel(MapValues mapValues, int level, MetropolisQuestsType questsType, ResourceType previousTaskType) {
			List<ResourceType> unlocked = mapValues.unlockedResources;
			ResourceType type;

			// Draws again while the pick repeats the previous quest, but only when more than one
			// resource is unlocked. With Dust and Ice unlocked and Dust as the previous quest, the
			// result is always Ice.
			do {
				type = unlocked[UnityEngine.Random.Range(0, unlocked.Count)];
			} while (type == previousTaskType && unlocked.Count > 1);

			return type;
		}

		public QuestEntry GetEntry(ResourceType type) {
			QuestEntry entry;
			if(quests.TryGetValue(type, out entry)) {
				return entry;
			}
			return nullEntry;
		}

		public double GetRequiredXP(int level) {
			return Values.CalculateValue(LevelXP, 1.8f, level);
		}

		public int GetUpgradeTime(int level) {
			// Levels 11 and above reuse the last entry, 180 * 60.
			if(level < 11) return UpgradeTime[level];
			return UpgradeTime[10];
		}
        
		private void ParseResource(int line_index, List<string> line) {
			// Column 0 is an enum name, and Enum.Parse throws on an unknown one; column 1 is the
			// title and column 2 the short title. When a type appears twice, the later row wins.
			ResourceType? type = (ResourceType)Enum.Parse(enumType, line[0]);

			if(type != null) {
				quests[type.Value] = new QuestEntry(type.Value, line[1], line[2]);
			}
		}

		private void ParseResourceOrder(int line_index, List<string> line) {
			ResourceType type = (ResourceType)Enum.Parse(enumType, line[0]);

			if(type != ResourceType.NULL) {
				questsOrder.Add(new QuestTypeQuantity(type, int.Parse(line[1])));
			}

		}
	}


}
