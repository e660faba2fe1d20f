/*
 * A recyclable list row showing one resource type with its icon and display name; Setup must run
 * before a click, because the click sends the stored type to the owning change-resource panel and
 * then plays a confirmation sound.
 */
using RecyclableListView;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.ui.components
{
	public class UIResourceType : RecyclableListItemBase 
	{
		public Image icon;

		public TMPro.TextMeshProUGUI title;
		public TMPro.TextMeshProUGUI refill;

		public ResourceType type;

		private UIChangeResource changeResource;

		protected override void OnClick()
		{
			changeResource.OnResourceSelected(type);

			GameControl.game.soundControl.Play(Sounds.GenericYes);
		}

		public void Setup(UIChangeResource changeResource, ResourceType type){
			this.changeResource = changeResource;
			this.type = type;
			icon.sprite = GameControl.game.values.resourceIcons.ResolveType(type);
			title.text = TypeUtil.GetTypeString(type.ToString ());
			refill.text = string.Empty;
		}
	}
}
