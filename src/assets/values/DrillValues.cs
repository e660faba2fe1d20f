/*
 * Loads per-resource production recipes from a CSV text asset when the component wakes, and
 * returns them by resource type. Awake creates the dictionary and hands each CSV line to
 * ParseResource, which builds a FabricatorResource and stores it. GetEntry only reads that
 * dictionary, so lookups depend on Awake having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using meldenex.data;
using meldenex.resources;

namespace meldenex.assets.values 
{
    public class DrillValues : MonoBehaviour
    {
        public TextAsset drillData;
        Dictionary<ResourceType , FabricatorResource> fabricatorResources;
        Type enumType = typeof(ResourceType);

        void Awake()
        {
            Debug.Log("Creating Drill values");
            fabricatorResources = new Dictionary<ResourceType, FabricatorResource>();
            fgCSVReader.LoadFromString(drillData.text, new fgCSVReader.ReadLineDelegate(ParseResource));
        }

        /// <summary>
        /// Returns null rather than throwing when no CSV row was loaded for the type.
        /// </summary>
        public FabricatorResource GetEntry(ResourceType type)
        {
            if(fabricatorResources.ContainsKey(type))
            {
                return fabricatorResources[type];
            }
            return null;
        }

        private void ParseResource(int line_index, List<string> line)
        {
            FabricatorResource fabricator;
            ResourceType resourceType, resource1Type, resource2Type;
            // Columns are read in pairs: 0 is the produced resource, 1 is the Engineer count, 2
            // and 3 are the first input type and amount, and 4 and 5 are the second input type and
            // amount.
            Nullable<ResourceType> resourceFound = (ResourceType)Enum.Parse(enumType, line[0]);
            Nullable<ResourceType> resource1Found = (ResourceType)Enum.Parse(enumType, line[2]);
            Nullable<ResourceType> resource2Found = (ResourceType)Enum.Parse(enumType, line[4]);

            if (resourceFound.HasValue && resource1Found.HasValue && resource2Found.HasValue)
            {
                resourceType = resourceFound.Value;
                resource1Type = resource1Found.Value;
                resource2Type = resource2Found.Value;

                fabricator = new FabricatorResource(
                        resourceType,
                        new ResourceQuantity(ResourceType.Engineer, int.Parse(line[1])),
                        new ResourceQuantity(resource1Type, int.Parse(line[3])),
                        new ResourceQuantity(resource2Type, int.Parse(line[5]))
                    );

                // Because this assigns through the indexer, a later row for the same resource
                // replaces an earlier one instead of failing.
                fabricatorResources[resourceType] = fabricator;
            }
        }
    }
}
