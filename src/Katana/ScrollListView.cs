/*
 * Turns a ScrollRect into a virtualized list in which only items whose slots fall in the viewport,
 * plus a margin, exist as prefab instances under the content. Setting Template, ScrollDirection or
 * Count destroys all instances and calls Rebuild, and each scroll-position change also calls
 * Rebuild. Rebuild resizes the content to fit Count slots and gets the visible index range from
 * the IAlignedContainer extension methods. It then destroys instances outside that range, creates
 * the missing ones at their slot offsets and raises OnCreateItem so callers can fill them.
 * _displayed is the shared record of live instances and their indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using Range = System.Linq.Enumerable;

namespace Katana
{

    /// <summary>
    /// RequireComponent guarantees the ScrollRect that Awake fetches, and the class itself supplies
    /// the layout values the index math reads.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollListView : MonoBehaviour, IAlignedContainer
    {

        [SerializeField]
        [Header("生成する要素の領域幅")]
        private float _stride = 250f;

        [SerializeField]
        [Header("要素の垂直方向のそろえる位置")]
        private Alignment _alignment = Alignment.Center;

        [Header("先頭の余白")]
        [SerializeField]
        private float _headerPadding = 25f;

        [SerializeField]

        [Header("末尾の余白")]
        private float _footerPadding = 25f;

        [SerializeField]

        [Header("要素間の余白")]
        private float _spacing = 25f;

        [SerializeField]
        private int _forearmCount = 1;

        /// <summary>
        /// 生成する要素のPrefab
        /// </summary>
        [Header("生成する要素のPrefab")]
        [SerializeField] private GameObject _prefab;

        /// <summary>
        /// Selects the axis Rebuild lays out; any value other than Vertical or Horizontal makes
        /// Rebuild only log a message.
        /// </summary>
        [SerializeField] private Direction _direction;

        /// <summary>
        /// Raised once per newly created item, after it is positioned and recorded, so a handler
        /// can bind data by Item.Index; items that stay in range are not announced again.
        /// </summary>
        public event Action<Item> OnCreateItem;

        private ScrollRect _scrollRect;
        /// <summary>
        /// Rebuild keeps at most one entry per index, all inside the current range.
        /// </summary>
        private readonly List<Item> _displayed = new List<Item>();

        public GameObject Template
        {
            get => _prefab;
            set
            {
                _prefab = value;
                Clear();
                Rebuild();
            }
        }

        public Direction ScrollDirection
        {
            get => _direction;
            set
            {
                _direction = value;
                Clear();
                Rebuild();
            }
        }

        private int _count = 0;

        public int Count
        {
            get => _count;
            // Any assignment, even of the same value, destroys all instances and rebuilds; zero or
            // less leaves the list empty because Rebuild returns early.
            set
            {
                _count = value;
                Clear();
                Rebuild();
            }
        }

        [Serializable]
        public class Item
        {
            [SerializeField]
            private int _index;

            [SerializeField]
            private GameObject _element;

            public int Index { get => _index; private set => _index = value; }
            public GameObject Element { get => _element; private set => _element = value; }

            public Item(int index, GameObject child)
            {
                this.Index = index;
                this.Element = child;
            }
        }

        public enum Alignment
        {
            Front,
            Center,
            Back,
        }

        #region IAlignedContainer members

        public int ScrollOrientedCount => Count;

        public float HeaderPadding => _headerPadding;
        public float FooterPadding => _footerPadding;
        public float Spacing => _spacing;
        public float Stride => _stride;

        #endregion

        /// <summary>
        /// スクロール位置を先頭に戻す
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>常に true</returns>
        public bool Focus(int index)
        {
            // A normalized vertical position of 1 is the top of a ScrollRect and a horizontal 0 is
            // its left edge, so both cases return to the first item.
            switch (_direction)
            {
                case Direction.Vertical:
                    _scrollRect.verticalNormalizedPosition = 1.0f;
                    break;
                case Direction.Horizontal:
                    _scrollRect.horizontalNormalizedPosition = 0.0f;
                    break;
            }

            return true;
        }

        /// <summary>
        /// リストのクリア
        /// </summary>
        public void Clear()
        {
            // The predicate always returns true, so the list is emptied while each element is
            // destroyed; Unity defers the actual destruction to the end of the frame.
            _displayed.RemoveAll(e =>
            {
                Destroy(e.Element);
                return true;
            });
        }

        /// <summary>
        /// リスト表示の再構築
        /// </summary>
        public void Rebuild()
        {
            // Nothing is laid out for an empty list or before Awake has found the ScrollRect, and
            // any existing instances stay as they are.
            if (Count <= 0)
            {
                return;
            }

            if (_scrollRect == null)
            {
                return;
            }
            var viewport = _scrollRect.viewport;
            var content = _scrollRect.content;
            // Count slots, Count - 1 gaps and both paddings; with the defaults and Count 4 this is
            // 4*250 + 3*25 + 25 + 25 = 1125.
            var contentLength = Count * _stride + (Mathf.Max(Count - 1, 0) * this._spacing) + _headerPadding + _footerPadding;
            switch (_direction)
            {
                case Direction.Vertical:
                    {
                        // Resizing only on a real change keeps the frequent Rebuild calls from
                        // touching the layout needlessly.
                        if (!Mathf.Approximately(contentLength, content.rect.height))
                        {
                            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentLength);
                        }

                        var viewPos = TransformSupport.GetVerticalPosition(viewport) - TransformSupport.GetVerticalPosition(content);
                        var viewShape = TransformSupport.GetShape(viewport, RectTransform.Axis.Vertical);
                        var contentShape = TransformSupport.GetShape(content, RectTransform.Axis.Vertical) - viewPos;

                        // The window starts at (contentShape - viewShape) in content-local units;
                        // viewLength minus that start equals viewShape / scale, so the range
                        // covers exactly one viewport length.
                        var stride = (contentShape - viewShape) / content.lossyScale.y;
                        var viewLength = contentShape / content.lossyScale.y;

                        var (correctedStartIndex, correctedStopIndex) = this.GetDisplayedRange(stride, viewLength - stride, _forearmCount);

                        // 表示領域外のものを破棄する
                        _displayed.RemoveAll(e =>
                        {
                            // Instances still in the widened range are kept, so they are neither
                            // recreated nor announced again.
                            if (correctedStartIndex <= e.Index && e.Index <= correctedStopIndex)
                            {
                                return false;
                            }
                            else
                            {
                                Destroy(e.Element);
                                return true;
                            }
                        });

                        // 必要な分のうち足りないものを生成する
                        var indexCount = correctedStopIndex - correctedStartIndex + 1;
                        // Enumerable.Range takes a start and a count, hence stop - start + 1; the
                        // filter skips indices already present so each index gets one instance.
                        var rangeIndices = Range.Range(correctedStartIndex, indexCount);
                        var willCreateIndices = rangeIndices.Where(index => !_displayed.Any(v => v.Index == index));
                        foreach (var ind in willCreateIndices)
                        {
                            // 生成する
                            var child = GameObject.Instantiate(this._prefab, content);
                            child.name = $"item {ind}/{Count}";

                            var rect = child.GetOrAddComponent<RectTransform>();
                            // Slot start measured from the content's leading edge; with the
                            // defaults index 2 gives 25 + 275 * 2 = 575.
                            var beginLine = _headerPadding + (_stride + _spacing) * ind;
                            // Vertical offsets run down from the top, so the slot start is taken
                            // from the content height; e.g. height 1125, index 2, a 200-high
                            // instance and Center give 1125 - 575 - 100 - 125 = 325.
                            var pos = content.rect.height - beginLine;
                            switch (_alignment)
                            {
                                case Alignment.Front:
                                    pos -= rect.rect.height;
                                    break;
                                case Alignment.Center:
                                    pos -= rect.rect.height / 2 + _stride / 2;
                                    break;
                                case Alignment.Back:
                                    pos -= _stride;
                                    break;
                            }

                            rect.SetVerticalLocalPosition(pos);

                            var item = new Item(ind, child);
                            _displayed.Add(item);
                            // The item is already in _displayed when the handler runs.
                            this.OnCreateItem?.Invoke(item);
                        }
                        break;
                    }

                // case Direction.Vertical
                case Direction.Horizontal:
                    {
                        // Mirrors the vertical case along the width, with offsets growing from the
                        // left edge.
                        if (!Mathf.Approximately(contentLength, content.rect.width))
                        {
                            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentLength);
                        }

                        var viewPos = TransformSupport.GetHorizontalPosition(viewport) - TransformSupport.GetHorizontalPosition(content);
                        var viewShape = TransformSupport.GetShape(viewport, RectTransform.Axis.Horizontal);

                        var minX = viewPos / content.lossyScale.x;
                        // minX and maxX are the viewport's edges in content-local units, so the
                        // range spans one viewport width from minX.
                        var maxX = (viewPos + viewShape) / content.lossyScale.x;
                        var (correctedStartIndex, correctedStopIndex) = this.GetDisplayedRange(minX, maxX - minX, _forearmCount);

                        // 表示領域外のものを破棄する
                        _displayed.RemoveAll(e =>
                        {
                            if (correctedStartIndex <= e.Index && e.Index <= correctedStopIndex)
                            {
                                return false;
                            }
                            else
                            {
                                Destroy(e.Element);
                                return true;
                            }
                        });

                        // 必要な分のうち足りないものを生成する
                        var indexCount = correctedStopIndex - correctedStartIndex + 1;
                        var rangeIndices = Range.Range(correctedStartIndex, indexCount);
                        var willCreateIndices = rangeIndices.Where(index => !_displayed.Any(v => v.Index == index));
                        foreach (var ind in willCreateIndices)
                        {
                            // 生成する
                            var child = GameObject.Instantiate(this._prefab, content);
                            child.name = $"item {ind}/{Count}";

                            var rect = child.GetOrAddComponent<RectTransform>();

                            var beginLine = _headerPadding + (_stride + _spacing) * ind;

                            var rectSize = rect.rect;
                            var pos = 0f;
                            // Front puts the instance at the slot start, Center centres it and
                            // Back aligns its far edge with the slot end; with the defaults, index
                            // 1, width 200 and Center give 300 - 100 + 125 = 325.
                            switch (_alignment)
                            {
                                case Alignment.Front:
                                    pos = beginLine;
                                    break;
                                case Alignment.Center:
                                    pos = beginLine - rectSize.width / 2 + _stride / 2;
                                    break;
                                case Alignment.Back:
                                    pos = beginLine + _stride - rectSize.width;
                                    break;
                            }

                            rect.SetHorizontalLocalPosition(pos);

                            var item = new Item(ind, child);
                            _displayed.Add(item);
                            this.OnCreateItem?.Invoke(item);
                        }

                        break;
                    }
                // case Direction.Horizontal
                default:
                    Debug.Log($"[Scroll Grid Layout List] {_direction} is not supported in Rebuild.");
                    break;
            }

            return;
        }

        private void Awake()
        {
            // Cached before Start subscribes to it; until then Rebuild returns without laying
            // anything out.
            _scrollRect = GetComponent<ScrollRect>();
        }

        void Start()
        {
            // Every scroll movement, including drags and inertia, reaches Rebuild through
            // OnChangePosition.
            _scrollRect.onValueChanged.AddListener(OnChangePosition);
            // Starting value for the per-frame size comparison in Update; a missing viewport is
            // recorded as zero size.
            _viewportShape = _scrollRect.viewport ? _scrollRect.viewport.rect.size : default(Vector2);
        }

        private Vector2 _viewportShape;

        // Update is called once per frame
        void Update()
        {
            // Only the scroll-axis component of the viewport size is compared with the previous
            // frame.
            var viewportSize = _scrollRect.viewport ? _scrollRect.viewport.rect.size : default(Vector2);
            switch (_direction)
            {
                case Direction.Vertical:
                    if (Mathf.Approximately(viewportSize.y, _viewportShape.y)) { Rebuild(); }
                    break;
                case Direction.Horizontal:
                    if (Mathf.Approximately(viewportSize.x, _viewportShape.x)) { Rebuild(); }
                    break;
                default:
                    break;
            }
            // Stored after the check so the next frame compares against this frame's size.
            _viewportShape = viewportSize;
        }

        void OnDestroy()
        {
            // Removes the listener added in Start so the ScrollRect stops calling into this
            // destroyed component.
            _scrollRect.onValueChanged.RemoveListener(OnChangePosition);
        }

        /// <summary>
        /// スクロールビューポートのポジション変更時コールバック
        /// </summary>
        private void OnChangePosition(Vector2 position)
        {
            // The position argument is not needed because Rebuild reads the viewport and content
            // transforms directly.
            Rebuild();
        }
    }
}
