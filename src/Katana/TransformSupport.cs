/*
 * Extension methods that convert between a RectTransform's pivot-based position and the position
 * of its lower-left edge, in world space or in parent-local space, on the horizontal or vertical
 * axis. GetShape supplies the rect size scaled by the world (lossy) scale, and most getters and
 * setters subtract or add pivot times that size. The local variants also add or remove the
 * parent's pivot offset, parent.pivot times parent.rect size, when the parent has a RectTransform.
 * Each setter rewrites only its own axis and keeps the other two position components.
 */
using UnityEngine;

namespace Katana
{
    public static class TransformSupport 
    {
        /// <summary>
        /// RectTransform単位のスケール値を取得します。
        /// </summary>
        /// <param name="transform"></param>
        /// <remarks>Canvasなどの親のスケール拡大を1として処理します。</remarks>
        public static Vector3 CalculateLocateScale (this Transform transform)
        {
            // Dividing lossy scale by local scale removes this transform's own scale and leaves
            // the scale accumulated from its parents; for example, a parent Canvas at 0.5 with a
            // local scale of 2 gives lossy 1, so the x result is 1 / 2 = 0.5. Every localScale
            // component must be nonzero, or float division yields infinity or NaN.
            return new Vector3(
                transform.lossyScale.x / transform.localScale.x,
                transform.lossyScale.y / transform.localScale.y,
                transform.lossyScale.z / transform.localScale.z
                );
        }

        /// <summary>
        /// 指定軸からスケールを取得します。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        public static float CalculateLocateScale(this Transform transform, RectTransform.Axis axis)
        {
            // Same ratio as the Vector3 overload, but for one axis; any axis value other than
            // Horizontal or Vertical falls through to a neutral scale of 1.
            switch (axis)
            {
                case RectTransform.Axis.Horizontal: return( transform.lossyScale.x / transform.localScale.x);
                case RectTransform.Axis.Vertical: return (transform.lossyScale.y / transform.localScale.y);
            }
            return 1;
        }

        /// <summary>
        /// 左下の削除値を求めます。
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetHorizontalPosition (this RectTransform transform)
        {
            // The shape is the rect width times the world x scale, so the pivot offset below is
            // measured in world units.
            var shape = GetShape(transform, RectTransform.Axis.Horizontal);
            var pivot = transform.pivot.x;

            // Moves from the world pivot to the world left edge; for example, a width of 100,
            // lossy scale 2, pivot 0.5 and position.x 300 give 300 - 0.5 * 200 = 200.
            return transform.position.x - (pivot * shape);
        }

        /// <summary>
        /// ローカルの位置の左下の削除値を求めます。
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetHorizontalLocalPosition(this RectTransform transform)
        {
            var shape = GetShape(transform, RectTransform.Axis.Horizontal);
            var pivot = transform.pivot.x;
            // Stays 0 when there is no parent or the parent has no RectTransform, so the result is
            // then measured from the parent's origin.
            var parentPivot = 0.0f;

            if (transform.parent != null)
            {
                var parent = transform.parent.GetComponent<RectTransform>();
                if (parent != null)
                    parentPivot = parent.pivot.x * parent.rect.width;
            }

            // localPosition is relative to the parent's pivot, and adding parent.pivot.x * parent
            // width re-bases it on the parent's left edge; for example, a parent of width 400 with
            // pivot 0.5, and a child at local x 0 with width 100, scale 1 and pivot 0.5, give 0 +
            // 200 - 50 = 150.
            return transform.localPosition.x + parentPivot - (pivot * shape);
        }

        /// <summary>
        /// 子供の位置を計算します。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static float CalculateChildHorizontalPosition (this RectTransform transform, float position)
        {
            // Turns a pivot-relative local x into an offset from this rect's left edge in local
            // units; for example, pivot 0.5, width 200 and position -50 give 100 - 50 = 50.
            var local = (transform.pivot.x * transform.rect.width) + position;
            var scale = transform.lossyScale.x;
            // The lossy scale converts the local offset to world units; the 50 above at a lossy
            // scale of 2 becomes 100.
            var delta = local * scale;

            // Adds the world offset to the world left edge, so with a left edge at 300 the example
            // gives 400.
            return transform.GetHorizontalPosition() + delta;
        }

        /// <summary>
        /// ローカルの位置の左下の削除値を求めます。
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetVerticalLocalPosition (this RectTransform transform)
        {
            var shape = GetShape(transform, RectTransform.Axis.Vertical);
            var pivot = transform.pivot.y;
            var parentPivot = 0.0f;

            if (transform.parent != null)
            {
                var parent = transform.parent.GetComponent<RectTransform>();
                if (parent != null)
                    parentPivot = parent.pivot.y * parent.rect.height;
            }

            // Vertical counterpart of GetHorizontalLocalPosition: it re-bases on the parent's
            // bottom edge through parent.pivot.y * parent height, then subtracts this rect's pivot
            // offset.
            return transform.localPosition.y + parentPivot - (pivot * shape);
        }

        /// <summary>
        /// 左下の削除値を求めます。
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetVerticalPosition (this RectTransform transform)
        {
            var shape = GetShape(transform, RectTransform.Axis.Vertical);
            var pivot = transform.pivot.y;

            // The world bottom edge is the world y minus the pivot share of the world-scaled
            // height.
            return transform.position.y - (pivot * shape);
        }

        /// <summary>
        /// 子供の位置を計算します。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static float CalculateChildVerticalPosition (this RectTransform transform, float position)
        {
            var local = (transform.pivot.y * transform.rect.height) + position;
            var scale = transform.lossyScale.y;
            var delta = local * scale;

            // Vertical counterpart of CalculateChildHorizontalPosition, measured up from the world
            // bottom edge.
            return transform.GetVerticalPosition() + delta;
        }

        /// <summary>
        /// 左下の削除値を除いた位置から位置を設定をします。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="position"></param>
        public static void SetHorizontalPosition(this RectTransform transform, float position)
        {
            var shape = GetShape(transform, RectTransform.Axis.Horizontal);
            var pivot = transform.pivot.x;

            // Inverse of GetHorizontalPosition: a left edge of 200 with a shape of 200 and pivot
            // 0.5 puts the pivot at x = 300. Y and z are kept.
            transform.position = new Vector3(position + (shape * pivot), transform.position.y, transform.position.z);
        }

        /// <summary>
        /// 左下の削除値を除いたローカルの位置から位置を設定をします。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="position"></param>
        public static void SetHorizontalLocalPosition(this RectTransform transform, float position)
        {
            // Unlike the getters, which use GetShape, this width uses localScale rather than
            // lossyScale.
            var width = transform.rect.width * transform.localScale.x;
            var pivot = transform.pivot.x;
            var parentPivot = 0.0f;

            if (transform.parent != null)
            {
                var parent = transform.parent.GetComponent<RectTransform>();
                if (parent != null)
                    parentPivot = parent.pivot.x * parent.rect.width;
            }

            // Inverse of the local getter's arithmetic: a left edge of 150, width 100 and pivot
            // 0.5 with a parent offset of 200 give 150 + 50 - 200 = 0.
            var local = position + (width * pivot) - parentPivot;

            // Only x is replaced, so y and z keep their current local values.
            transform.localPosition = new Vector3(local, transform.localPosition.y, transform.localPosition.z);
        }

        /// <summary>
        /// 左下の削除値を除いた位置から位置を設定をします。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="position"></param>
        public static void SetVerticalPosition(this RectTransform transform, float position)
        {
            var shape = GetShape(transform, RectTransform.Axis.Vertical);
            var pivot = transform.pivot.y;

            // Inverse of GetVerticalPosition; x and z are kept.
            transform.position = new Vector3(transform.position.x, position + (shape * pivot), transform.position.z);
        }

        /// <summary>
        /// 左下の削除値を除いたローカルの位置から位置を設定をします。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="position"></param>
        public static void SetVerticalLocalPosition(this RectTransform transform, float position)
        {
            var height = transform.rect.height * transform.localScale.y;
            var pivot = transform.pivot.y;
            var parentPivot = 0.0f;

            if (transform.parent != null)
            {
                var parent = transform.parent.GetComponent<RectTransform>();
                if (parent != null)
                    parentPivot = parent.pivot.y * parent.rect.height;
            }

            // Vertical form of the same inverse, using the locally scaled height and the parent's
            // vertical pivot offset.
            var local = position + (height * pivot) - parentPivot;

            transform.localPosition = new Vector3(transform.localPosition.x, local, transform.localPosition.z);
        }

        /// <summary>
        /// 指定軸の形状を取得します。
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        public static float GetShape (this RectTransform transform, RectTransform.Axis axis)
        {
            // Returns the rect extent in world units for the axis, or 0 for any other axis value.
            switch (axis)
            {
                case RectTransform.Axis.Horizontal: return transform.rect.width * transform.lossyScale.x;
                case RectTransform.Axis.Vertical: return transform.rect.height * transform.lossyScale.y;
            }

            return 0;
        }
    }
}
