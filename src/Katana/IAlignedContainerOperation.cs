/*
 * Converts a scroll position along a container's axis into a fractional item index from its header
 * padding, item stride and spacing. It also turns a visible window into a first/last index range,
 * widened by a margin count and clamped to the container's item count.
 */
using UnityEngine;

namespace Katana
{
    public static class IAlignedContainerOperation
    {
        public static float CalcurateIndex(this IAlignedContainer container, float position)
        {
            // A non-positive stride or negative spacing yields index 0, which keeps the divisor
            // stride + spacing above zero.
            if (container.Stride <= 0f)
            {
                return 0f;
            }

            if (container.Spacing < 0f)
            {
                return 0f;
            }

            // With padding 25, stride 250, spacing 25 and position 575: (575 - 25 - 250) / 275 + 1
            // ≈ 2.09.
            return (position - container.HeaderPadding - container.Stride) / (container.Stride + container.Spacing) + 1f;
        }

        public static float CalcurateClampedIndex(this IAlignedContainer container, float position)
        {
            var linePosition = container.HeaderPadding + container.Stride + container.Spacing;
            if (position >= linePosition)
            {
                var index = container.CalcurateIndex(position);
                return index;
            }
            else
            {
                return 0f;
            }
        }

        public static (int firstIndex, int lastIndex) GetDisplayedRange(this IAlignedContainer container, float position, float stride, int forearmCount = 0)
        {
            var startIndex = position;
            var endIndex = position + stride;
            var containerFirstIndex = Mathf.Max(Mathf.FloorToInt(container.CalcurateClampedIndex(startIndex)) - forearmCount, 0);
            // A zero or negative window length collapses the range to the first index alone.
            if (stride > 0f)
            {
                var containerLastIndex = Mathf.Clamp(Mathf.CeilToInt(container.CalcurateClampedIndex(endIndex)) + forearmCount, 0, container.ScrollOrientedCount - 1);
                return (containerFirstIndex, containerLastIndex);
            }
            return (containerFirstIndex, containerFirstIndex);
        }
    }
}
