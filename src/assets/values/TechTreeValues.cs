/*
 * Builds a table of resource definitions keyed by ResourceType from the CSV text in an
 * inspector-assigned asset. Awake creates the dictionary and has fgCSVReader hand each row to
 * ParseResource. A row with an empty sixth column becomes a plain Resource, and any other row
 * becomes a FactoryResource with one or two ingredients.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using meldenex.data;
using meldenex.resources;
using meldenex.assets.values;

namespace meldenex.assets.values {
    public class TechTreeValues : MonoBehaviour {

        /// <summary>
        /// Must be assigned before Awake runs, since Awake reads its text without a null check.
        /// </summary>
        public TextAsset resourceData;
		/// <summary>
		/// Filled only during Awake, so other scripts should read it afterwards.
		/// </summary>
		public Dictionary<ResourceType, Resource> resources;

        Type enumType = typeof(ResourceType);
		
		void Awake () {
            Debug.Log("Creating Tech Tree values");
            resources = new Dictionary<ResourceType, Resource>();
            fgCSVReader.LoadFromString(resourceData.text, new fgCSVReader.ReadLineDelegate(ParseResource));
		}

        private void ParseResource(int line_index, List<string> line) {
            // Enum.Parse throws for a name not in ResourceType, so an unknown first column raises
            // an exception for that row.
            ResourceType? type = (ResourceType)Enum.Parse(enumType, line[0]);
            if (type != null) {
                ResourceType resType = (ResourceType)type;
                // Decimal columns use the invariant culture, so a dot separator parses on any
                // system locale.
                if (line[5] == string.Empty) {
                    resources[resType] = new Resource(
                        resType,
                        Double.Parse(line[1], CultureInfo.InvariantCulture),
                        Int32.Parse(line[2]),
                        float.Parse(line[3], CultureInfo.InvariantCulture),
                        Double.Parse(line[4], CultureInfo.InvariantCulture));
                } else if (line[5] != string.Empty) {
                    FactoryResource fr = new FactoryResource(
                        resType,
                        Double.Parse(line[1], CultureInfo.InvariantCulture),
                        Int32.Parse(line[2]),
                        float.Parse(line[3], CultureInfo.InvariantCulture),
                        Double.Parse(line[4], CultureInfo.InvariantCulture));
                    
                    // A non-empty column 7 names a second ingredient whose count is in column 8.
                    if (line[7] != string.Empty) {
                        fr.SetIngredients(
                            (ResourceType)Enum.Parse(enumType, line[5]),
                            Int32.Parse(line[6]),
                            (ResourceType)Enum.Parse(enumType, line[7]),
                            Int32.Parse(line[8])
                        );
                    } else {
                        fr.SetIngredients(
                            (ResourceType)Enum.Parse(enumType, line[5]),
                            Int32.Parse(line[6])
                        );
                    }
                    // The indexer replaces any earlier entry with the same type.
                    resources[resType] = fr;
                }
            }
        }
	}

}
