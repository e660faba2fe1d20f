/*
 * Fills the selected-tile panel: it activates itself, then picks an icon and caption based on
 * whether the tile's area is explored, whether a resource is reachable and what building stands
 * there, and prints the tile coordinates.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data.location;
using meldenex.utils;

namespace meldenex.ui.components
{
	public class UISelected : MonoBehaviour 
	{
		public Image Icon;
		public TMPro.TextMeshProUGUI ResType;
		public TMPro.TextMeshProUGUI Coords;

		public void UpdateTile(Tile tile){
			if(gameObject.activeSelf == false){
				gameObject.SetActive(true);
			}
			if (!tile.area.explored) {
				if (tile.hasBuilding && tile.building is industry.UnlockBuilding) {
					Icon.sprite = GameControl.game.values.commonGraphicAssets.spriteKey;
					ResType.text = GameControl.game.map.keys.ToString ();
				} else {
					Icon.sprite = GameControl.game.values.commonGraphicAssets.spriteUnknown;
					ResType.text = string.Empty;
				}
				// Unexplored tiles print "row, col" with a space and explored ones print "row,col"
				// without, so row 3, col 5 gives "3, 5" here and "3,5" below.
				Coords.text = tile.coords.row + ", " + tile.coords.col;
			}
			else {
				var resourceType = tile.resourceType;
				if(tile.hasAccess && resourceType != data.ResourceType.NULL){
					Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(resourceType);
					ResType.text = TypeUtil.GetTypeString(resourceType.ToString());
				}
				else{
					Icon.sprite = GameControl.game.values.commonGraphicAssets.spriteUnknown;
					// When no accessible resource exists, a Metropolis still shows its name as the
					// caption.
					if (tile.hasBuilding && tile.building.type == data.BuildingType.Metropolis) 
					{
						ResType.text = tile.building.name;
					} else {
						ResType.text = string.Empty;	
					}

				}
				Coords.text = tile.coords.row + "," + tile.coords.col;
			}
		}
	}
}
