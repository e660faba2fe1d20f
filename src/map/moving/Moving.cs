using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.transfer;
using meldenex.industry.transport;
using meldenex.utils;

namespace meldenex.map.moving
{
    // An icon moving over the map: a train following its path tile by tile, or a resource
    // carried from one building to another, which hands itself back to the map on arrival.
    public class Moving : MonoBehaviour
    {
        private const float TickTime   = 1f;    // a train moves one tile a tick
        private const float CargoTime  = 1f;
        private const float CargoDelay = 0.2f;  // between the icons of one stop

        public Image icon;
        public TextMeshProUGUI label;

        [HideInInspector]
        public bool isTrain;

        [HideInInspector]
        public Train train;

        private HexMap map;
        private Coords coords;

        public void SetupTrain(HexMap map, Train train)
        {
            this.map = map;
            this.train = train;
            isTrain = true;

            coords = train.currenTile.coords;
            transform.localPosition = HexMap.GetPosition(coords.row, coords.col);

            icon.sprite = GameControl.game.values.graphicAssets.GetTrain(Direction.E);
            label.text = train.name;
        }

        public void SetupCargo(HexMap map, bool loading, TrainCargo cargo, int index)
        {
            MaterialTransfer transfer = GameControl.game.map.transfer.transfers[cargo.transferID];

            if (loading)
            {
                Move(map, transfer.source.tile, transfer.train.currenTile, transfer.type, cargo.amount, index);
            }
            else
            {
                Move(map, transfer.train.currenTile, transfer.target.tile, transfer.type, cargo.amount, index);
            }
        }

        public void DirectCargo(HexMap map, Building from, Building to, ResourceType type, long amount)
        {
            Move(map, from.tile, to.tile, type, amount, 0);
        }

        public void TickUpdate()
        {
            Coords next = train.currenTile.coords;

            if (next.row == coords.row && next.col == coords.col)
            {
                return;
            }

            Direction dir = TypeUtil.CoordsToDirection(coords.row % 2 == 0, next.col - coords.col, next.row - coords.row);

            if (dir == Direction.E || dir == Direction.W)
            {
                icon.sprite = GameControl.game.values.graphicAssets.GetTrain(dir);
            }
            else
            {
                icon.sprite = GameControl.game.values.graphicAssets.GetTrainMid(dir);
            }

            coords = next;

            transform.DOMove(HexMap.GetPosition(coords.row, coords.col), TickTime).SetEase(Ease.Linear).SetId(this);
        }

        private void Move(HexMap map, Tile from, Tile to, ResourceType type, long amount, int index)
        {
            this.map = map;
            train = null;
            isTrain = false;

            icon.sprite = GameControl.game.values.resourceIcons.ResolveType(type);
            label.text = Formater.FormatNumber(amount, true);

            transform.localPosition = HexMap.GetPosition(from.coords.row, from.coords.col);

            transform.DOMove(HexMap.GetPosition(to.coords.row, to.coords.col), CargoTime)
                .SetDelay(index * CargoDelay)
                .SetEase(Ease.OutQuad)
                .SetId(this)
                .OnComplete(Clear);
        }

        private void Clear()
        {
            map.ClearMovable(this);
        }
    }
}
