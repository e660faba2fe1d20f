/*
 * Keeps per-resource totals of last-tick output and of ingredient demand across a map's buildings.
 * The reset methods seed zero entries for every crafted and raw material in the map values. The +=
 * updates rely on those entries, since a missing key throws KeyNotFoundException. UpdateAll
 * rebuilds both tables, UpdateProduction only output, UpdateType a single resource, and TickUpdate
 * refreshes output each tick.
 */
using System.Collections.Generic;
using meldenex.assets.values;
using meldenex.data;
using meldenex.data.location;

namespace meldenex.industry.buildings
{
    public class ProductionStats
    {
        /// <summary>
        /// Sum of CraftingRequiredAmount over factories that list the type, which is full-speed
        /// ingredient use per tick.
        /// </summary>
        public Dictionary<ResourceType, double> requests;
        /// <summary>
        /// Sum of lastTickProduced over buildings that produce the type.
        /// </summary>
        public Dictionary<ResourceType, double> production;

        public ProductionStats()
        {
            requests = new Dictionary<ResourceType, double>();
            production = new Dictionary<ResourceType, double>();
        }

        /// <summary>
        /// UpdateProduction also resets production itself.
        /// </summary>
        public void TickUpdate(Map map)
        {
            ResetProduction(map.mapValues);
            UpdateProduction(map);
        }

        /// <summary>
        /// Sets both tables to zero for each listed material; entries for other types are kept.
        /// </summary>
        public void ResetAll(MapValues values)
        {
            List<ResourceType> resources = values.craftedMaterials;
            for (int i = 0, c = resources.Count; i < c; i++)
            {
                requests[resources[i]] = 0;
                production[resources[i]] = 0;
            }
            resources = values.rawMaterials;
            for (int i = 0, c = resources.Count; i < c; i++)
            {
                requests[resources[i]] = 0;
                production[resources[i]] = 0;
            }
        }

        public void ResetProduction(MapValues values)
        {
            List<ResourceType> resources = values.craftedMaterials;
            for (int i = 0, c = resources.Count; i < c; i++)
                production[resources[i]] = 0;
            resources = values.rawMaterials;
            for (int i = 0, c = resources.Count; i < c; i++)
                production[resources[i]] = 0;
        }

        public void ResetRequests(MapValues values)
        {
            List<ResourceType> resources = values.craftedMaterials;
            for (int i = 0, c = resources.Count; i < c; i++)
                requests[resources[i]] = 0;
            resources = values.rawMaterials;
            for (int i = 0, c = resources.Count; i < c; i++)
                requests[resources[i]] = 0;
        }

        public void UpdateType(Map map, ResourceType type)
        {
            production[type] = 0;
            requests[type] = 0;
            // Crafted types count factory output only, other types count extractor output only;
            // requests are gathered from factories in both cases.
            bool isCrafted = map.mapValues.craftedMaterials.Contains(type);
            if (!isCrafted)
            {
                List<ExtractorBuilding> extractors = map.extractorsBuildings;
                for (int i = 0, c = extractors.Count; i < c; i++)
                {
                    ExtractorBuilding building = extractors[i];
                    if (building.GetProductionType() == type)
                        production[type] += building.lastTickProduced;
                }
            }

            List<FactoryBuilding> factories = map.factoryBuildings;
            for (int i = 0, c = factories.Count; i < c; i++)
            {
                FactoryBuilding building = factories[i];
                if (isCrafted)
                {
                    if (building.GetProductionType() == type)
                        production[type] += building.lastTickProduced;
                }

                if (building.GetRequestTypes().Contains(type))
                    requests[type] += building.CraftingRequiredAmount(type);
            }
        }

        public void UpdateAll(Map map)
        {
            ResetAll(map.mapValues);

            List<ExtractorBuilding> extractors = map.extractorsBuildings;
            for(int i = 0, c = extractors.Count; i < c; i++)
            {
                ExtractorBuilding building = extractors[i];
                production[building.GetProductionType()] += building.lastTickProduced;
            }

            List<FactoryBuilding> factories = map.factoryBuildings;
            for (int i = 0, c = factories.Count; i < c; i++)
            {
                FactoryBuilding building = factories[i];
                production[building.GetProductionType()] += building.lastTickProduced;

                List<ResourceType> types = building.GetRequestTypes();
                // Visiting the request types in reverse does not change the sums.
                for (int k = types.Count - 1; k >= 0; k--)
                    requests[types[k]] += building.CraftingRequiredAmount(types[k]);
            }
        }

        /// <summary>
        /// Requests are left as last computed.
        /// </summary>
        public void UpdateProduction(Map map)
        {
            ResetProduction(map.mapValues);

            List<ExtractorBuilding> extractors = map.extractorsBuildings;
            for (int i = 0, c = extractors.Count; i < c; i++)
            {
                ExtractorBuilding building = extractors[i];
                production[extractors[i].GetProductionType()] += building.lastTickProduced;
            }

            List<FactoryBuilding> factories = map.factoryBuildings;
            for (int i = 0, c = factories.Count; i < c; i++)
            {
                FactoryBuilding building = factories[i];
                production[building.GetProductionType()] += building.lastTickProduced;
            }
        }
    }
}
