/*
 * Animates a pooled cloud across the map. Drift places it at a random point inside the stored map
 * bounds, fades it in and slides it toward the lower right at 30 degrees below horizontal. It
 * fades the cloud out at the end and hands it back through HexMap.ClearCloud.
 */
using UnityEngine;
using DG.Tweening;
using meldenex.control;

namespace meldenex.map.moving
{
    public class Cloud : MonoBehaviour 
    {
        private HexMap map;

        private Rect bounds;

        private SpriteRenderer sprite;

        void Start()
        {
            sprite = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// The radius is the larger of 20 and a random part of half the bounds width, plus up to
        /// 20, and the trip lasts ten seconds per unit of it. For example, a radius of 30 moves the
        /// cloud by (25.98, -15) over 300 seconds, with the fade-out starting at 299.25 seconds.
        /// </summary>
        public void Drift(HexMap map)
        {
            this.map = map;

            // Always uses cloud variant 1.
            GetComponent<SpriteRenderer>().sprite = GameControl.game.values.graphicAssets.GetCloud(1);

            bounds = GameControl.game.gameData.mapBounds;

            float x = Random.Range(bounds.xMin, bounds.xMax);
            float y = Random.Range(bounds.yMin, bounds.yMax);

            float radius = Mathf.Max(20, Mathf.FloorToInt(bounds.width * 0.5f * Random.value)) + 20f * Random.value; 

            DOVirtual.Float(0, 1f, 0.75f, OnAlpha);

            Vector3 pos = transform.localPosition; pos.Set(x, y, 0);

            transform.localPosition = pos;

            float plusX = Mathf.Cos((Mathf.PI/180f) * -30) * radius;
            float plusY = Mathf.Sin((Mathf.PI/180f) * -30) * radius;

            Vector3 target = new Vector3(x + plusX, y + plusY);

            transform.DOMove(target, radius * 10f).SetEase(Ease.Linear).OnComplete(Clear);
            DOVirtual.Float(1, 0, 0.75f, OnAlpha).SetDelay(radius * 10f - 0.75f);
        }

        void OnAlpha(float value)
        {
            // Guards against fade callbacks that run before Start has cached the renderer.
            if (sprite == null) { return; }

            Color c = sprite.color;
            c.a = value;
            sprite.color = c;
        }

        /// <summary>
        /// Runs when the move completes.
        /// </summary>
        void Clear()
        {
            map.ClearCloud(this);
        }
    }
}
