/*
 * A tech-tree tab that reports its TechType through the same callback type as UITechItem when its
 * Button is clicked; the Button is looked up on first use and then cached.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.data;

namespace meldenex.ui.components {

	public class UITechItemTab : MonoBehaviour
	{
		public UITechItem.ItemSelected itemSelected;

		public Image Icon;
		public TextMeshProUGUI Label;
		public ResourceType TechType;
		private Button _tabButton;

		public Button tabButton{
			get{
				if(_tabButton == null){
					_tabButton = GetComponent<Button> ();
				}
				return _tabButton;
			}
		}

		void Awake()
		{
			tabButton.onClick.AddListener (OnClick);
		}

		private void OnClick(){
			if (itemSelected != null) {
				itemSelected (TechType);
			}
		}
	}
}
