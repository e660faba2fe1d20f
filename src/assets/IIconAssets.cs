/*
 * A planet's set of resource icons: ResolveType gives the sprite shown for a resource type, so
 * code holding an IIconAssets gets icons without knowing which planet's set it has.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.assets
{
    public interface IIconAssets
    {
        Sprite ResolveType(ResourceType type);
    }
}
