/*
 * A cargo row that shows a building's name; Setup keeps the building reference and Clear releases
 * it so the row can be reused.
 */
using UnityEngine;
using meldenex.data;
using meldenex.industry;
using meldenex.industry.transfer;
using meldenex.utils;

namespace meldenex.ui.components
{
	public class UITrainCargoHex : MonoBehaviour 
	{
		public TMPro.TextMeshProUGUI Name;

		private Building building;

		public void Setup(MaterialTransfer transfer, Building building)
		{
			this.building = building;
			Name.text = building.name;
		}

		public void UpdateIcons(MaterialTransfer transfer)
		{
		}

		public void Clear(){
			building = null;
		}
	}
}
