using UnityEngine;
using DG.Tweening;
using meldenex.control;

namespace meldenex.map.moving
{
    public class Zeppelin : MonoBehaviour
    {
        private const float SecondsPerUnit = 1.5f;

        public SpriteRenderer sprite;
        public BoxCollider2D boxCollider;

        private bool _active = false;

        public bool isActive
        {
            get { return _active; }
        }

        void Start()
        {
            if (!_active)
            {
                gameObject.SetActive(false);
            }
        }

        // Flies across the map through a random point of it, along one of the four diagonals
        // GetZeppelin has sprites for: 0 NE, 1 SE, 2 NW, 3 SW.
        public void Drift(HexMap map)
        {
            Rect bounds = GameControl.game.gameData.mapBounds;

            int direction = Random.Range(0, 4);

            sprite.sprite = GameControl.game.values.graphicAssets.GetZeppelin(direction);

            float x = Random.Range(bounds.xMin, bounds.xMax);
            float y = Random.Range(bounds.yMin, bounds.yMax);

            float half = Mathf.Max(20f, bounds.width * 0.5f);

            float plusX = (direction < 2 ? 1f : -1f) * Mathf.Cos((Mathf.PI/180f) * 30) * half;
            float plusY = (direction == 0 || direction == 2 ? 1f : -1f) * Mathf.Sin((Mathf.PI/180f) * 30) * half;

            transform.localPosition = new Vector3(x - plusX, y - plusY, 0);

            _active = true;
            gameObject.SetActive(true);

            Vector3 target = new Vector3(x + plusX, y + plusY);

            transform.DOMove(target, half * 2f * SecondsPerUnit).SetEase(Ease.Linear).OnComplete(Hide);
        }

        public void Hide()
        {
            DOTween.Kill(transform, false);

            _active = false;
            gameObject.SetActive(false);
        }
    }
}
