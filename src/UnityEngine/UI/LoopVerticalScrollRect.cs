/*
 * Specializes a looping scroll list for vertical scrolling. Rows are measured by their height, and
 * positions use only the y axis. On each update it compares the visible area with the content
 * bounds, then adds or removes rows at the bottom (end) and the top (start). The overrides supply
 * the axis-specific parts of the shared LoopScrollRect logic. Awake sets the direction sign and
 * accepts only a content GridLayoutGroup that fixes its column count.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51), DisallowMultipleComponent]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        public LoopVerticalScrollRect()
        { }
        
        /// <summary>
        /// Row height used in the scrolling math is the spacing plus the grid cell height when a
        /// grid layout is set, otherwise the item's preferred height. For example, spacing 4 and
        /// cell height 100 give 104.
        /// </summary>
        protected override float GetSize(RectTransform item)
        {
            var size = contentSpacing;
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.y;
            }
            else
            {
                size += LayoutUtility.GetPreferredHeight(item);
            }
            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake, so -1 is the value in place once Awake finishes.
            directionSign = -1;
            var layout = content.GetComponent<GridLayoutGroup>();
            // Only a fixed column count is accepted. Any other constraint is logged as an error,
            // but Awake still goes on.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
            {
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        /// <summary>
        /// Returns true when any row was added or removed. On each side, rows are added while the
        /// view edge lies past the content edge. Rows are removed only once the content overhangs
        /// the view by more than threshold, which leaves a margin between the add and remove
        /// conditions.
        /// </summary>
        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            var viewBoxMin = viewBounds.min;

            // check if we don't have enough items (cell too big)
            if (viewBoxMin.y < contentBounds.min.y)
            {
                var size = NewItemAtEnd();
                var totalSize = size;
                // Example: the view bottom is -500, the content bottom is -300 and rows are 104
                // high. After two rows totalSize is 208, and -500 < -508 is false, so the loop
                // stops. A returned size of zero also stops it.
                while (size > 0 && viewBoxMin.y < contentBounds.min.y - totalSize)
                {
                    size = NewItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            } 
            // if we have too many items (cell too small)
            else if (viewBoxMin.y > contentBounds.min.y + threshold)
            {
                var size = DeleteItemAtEnd();
                var totalSize = size;
                while (size > 0 && viewBoxMin.y > contentBounds.min.y + threshold + totalSize)
                {
                    size = DeleteItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }

            var viewBoxMax = viewBounds.max;
            if (viewBoxMax.y > contentBounds.max.y)
            {
                var size = NewItemAtStart();
                var totalSize = size;
                // The top side follows the same pattern. Because y grows upward, a view top above
                // the content top means there is empty space before the first row.
                while (size > 0 && viewBoxMax.y > contentBounds.max.y + totalSize)
                {
                    size = NewItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }
            else if (viewBoxMax.y < contentBounds.max.y - threshold)
            {
                var size = DeleteItemAtStart();
                var totalSize = size;
                while (size > 0 && viewBoxMax.y < contentBounds.max.y - threshold - totalSize)
                {
                    size = DeleteItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }

            return changed;
        }
    }
}
