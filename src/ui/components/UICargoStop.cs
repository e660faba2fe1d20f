/*
 * A recycled list item for one train stop and its material transfer. Setup finds the transfer,
 * fills in the icon and the source and target names, then calls TickUpdate. TickUpdate refreshes
 * the enabled marks and the warning icon and text from the stop's warning state. A click is passed
 * to the stopSelected delegate. Clear drops the references when the item is recycled.
 */
using RecyclableListView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.industry.transfer;
using meldenex.industry.transport;
using meldenex.ui.panels;
using meldenex.utils;


namespace meldenex.ui.components {
	public class UICargoStop : RecyclableListItemBase , ITickable {

		public StopSelected stopSelected;

		public GameObject checkMark;
		public GameObject off;
		public Image sourceMaterial;
        public Image warningIcon;
        public TextMeshProUGUI source;
        public TextMeshProUGUI target;
        public TextMeshProUGUI warning;

        public Button clickArea;

        [HideInInspector]
		public TrainCargo trainStop;
		[HideInInspector]
		public Train train;
        [HideInInspector]
        private MaterialTransfer transfer;

        void Awake() {
			// With no listener assigned, a click does nothing.
			clickArea.onClick.AddListener(() => { if(stopSelected != null) {stopSelected(this); } });
        }

		public void Setup(TrainCargo trainStop, Train train) {
			this.trainStop = trainStop;
			this.train = train;

			// On a miss, TryGetValue writes null into transfer, so the item shows as off rather
			// than keeping the previous row's transfer.
			if (GameControl.game.map.transfer.transfers.TryGetValue(trainStop.transferID, out transfer)) {
				sourceMaterial.sprite = GameControl.game.values.resourceIcons.ResolveType(transfer.type);
				source.text = transfer.source.name;
				target.text = transfer.target.name;
			}

			// Cleared first so that old text from a recycled item is not left on screen.
			warning.text = string.Empty;

			TickUpdate();
		}

		public override void Clear() {
			base.Clear();
			trainStop = null;
			train = null;
			transfer = null;
		}

		public void TickUpdate() {
			// checkMark and off are always opposites. A missing transfer counts as disabled.
			checkMark.SetActive(transfer != null && transfer.enabled);
			off.SetActive(transfer == null || !transfer.enabled);
			warningIcon.gameObject.SetActive(trainStop.warning != TrainWarningType.None);

            // Each warning type sets its own icon sprite and label. With no warning the icon is
            // hidden and the label shows the cargo amount.
            switch (trainStop.warning) {
				case TrainWarningType.None:
					if (trainStop.warning == TrainWarningType.None) {
						warning.text = trainStop.amount.ToString(); 
					}
					else {
						warning.text = UITrain.OK;
					}
					break;
                case TrainWarningType.TargetFull:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningRed;
					warning.text = UITrain.TargetFull;
					break;
				case TrainWarningType.TargetAlmostFull:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningYellow;
					warning.text = UITrain.TargetAlmostFull;
					break;
				case TrainWarningType.NoMaterialsAvailable:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningGreen;
					warning.text = UITrain.NoMaterialsAvailable;
					break;
				case TrainWarningType.DisabledStop:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningGreen;
					warning.text = UITrain.DisabledStop;
					break;
				case TrainWarningType.TrainFull:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningRed;
					warning.text = UITrain.TrainFull;
					break;
				case TrainWarningType.TrainAlmostFull:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteWarningYellow;
					warning.text = UITrain.TrainAlmostFull;
					break;
				case TrainWarningType.Error:
					warningIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteOff;
					warning.text = UITrain.ERROR;
					break;
			}
		}

		public delegate void StopSelected(UICargoStop stop);
    }
}
