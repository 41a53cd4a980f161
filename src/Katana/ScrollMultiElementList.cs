/*
 * Keeps a scrollable list of templated entries that lays out each entry in a slot of its own
 * configured length, and creates prefab instances only for entries inside the visible window plus
 * a margin on each side. Assigning Items maps each id to a template, then destroys every instance
 * and calls Rebuild. Rebuild sizes the content, works out which slots overlap the viewport,
 * destroys instances outside that range and creates the missing ones. Scroll events and Update
 * call Rebuild again, and Awake must fill _scrollRect before Start subscribes to it.
 * ScrollViewSupport turns a distance along an axis into a ScrollRect normalized position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Katana
{
    /// <summary>
    /// 縦方向で複数の要素同士を整列してスクロールできる可変要素のリスト
    /// </summary>
    [DisallowMultipleComponent, RequireComponent(typeof(ScrollRect))]
    public class ScrollMultiListView : MonoBehaviour
    {
        /// <summary>
        /// 並びの軸方向
        /// </summary>
        private enum Direction
        {
            /// <summary>
            /// 上→下
            /// </summary>
            Vertical,
            /// <summary>
            /// 左→右
            /// </summary>
            Horizontal,
        }

        /// <summary>
        /// 整列時の位置
        /// </summary>
        private enum Alignment
        {
            /// <summary>
            /// 先頭
            /// </summary>
            Front,
            /// <summary>
            /// 中央
            /// </summary>
            Center,
            /// <summary>
            /// 末尾
            /// </summary>
            Back,
        }

        /// <summary>
        /// 要素の定義
        /// </summary>
        [Serializable]
        private class Replica
        {
            /// <summary>
            /// 生成する要素のPrefab
            /// </summary>
            [SerializeField, Header("生成する要素のPrefab")]
            private GameObject _prefab = default;
            /// <summary>
            /// 生成する要素のPrefab
            /// </summary>
            public GameObject Prefab
            {
                // Prefab is only read when an entry enters the built range; Rebuild copies it into
                // the content with Instantiate.
                get => this._prefab;
                set => this._prefab = value;
            }

            /// <summary>
            /// 生成する要素の領域幅
            /// </summary>
            [SerializeField, Header("生成する要素の領域幅")]
            private float _stride;

            /// <summary>
            /// 生成する要素の領域幅
            /// </summary>
            public float Stride
            {
                // Stride is the slot length along the scroll axis, and it alone drives content
                // size and slot positions; the prefab's own rect size is used only for alignment
                // inside the slot.
                get => this._stride;
                set => this._stride = value;
            }

            /// <summary>
            /// 整列時の位置
            /// </summary>
            [SerializeField, Header("そろえる位置")]
            private Alignment _alignment;
            /// <summary>
            /// 整列時の位置
            /// </summary>
            public Alignment Alignment
            {
                // Alignment picks where an instance sits inside its slot when its rect is shorter
                // or longer than Stride.
                get => this._alignment;
                set => this._alignment = value;
            }
        }

        /// <summary>
        /// レイヤー構造と同様に要素の表示順序を定義
        /// </summary>
        [Serializable]
        private struct Indexed<T>
        {
            /// <summary>
            /// 挿入位置
            /// </summary>
            [SerializeField]
            private int _index;
            /// <summary>
            /// 挿入位置
            /// </summary>
            public int Index
            {
                // As filled by the Items setter, Index is the template id, or -1 when the id
                // matched no template.
                get => this._index;
                set => this._index = value;
            }

            /// <summary>
            /// 値
            /// </summary>
            [SerializeField]
            private T _value;
            /// <summary>
            /// 値
            /// </summary>
            public T Value
            {
                get => this._value;
                set => this._value = value;
            }
        }

        /// <summary>
        /// アイテムのデータ構造
        /// </summary>
        public class Item
        {
            /// <summary>
            /// 要素のインデックス
            /// </summary>
            public int Index { get; private set; }
            /// <summary>
            /// 要素のインスタンス
            /// </summary>
            public GameObject Element { get; private set; }
            /// <summary>
            /// 要素の識別番号.
            /// <br/>リストの先頭に新しい要素を追加する時、俯瞰的に各要素の表示位置は変化するが、
            /// それはZOrder(Hierarchy)等が原因ではなく、要素間の余白が変化することによって変化している。
            /// その中途半端な判定はリストConfigureが担っているため、外部からリスト内を適切に操作する、
            /// もしくは始めにConfigurationされる時を選択的に取るために利用する要素番号。
            /// </summary>
            public int Identifier { get; private set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="index"></param>
            /// <param name="child"></param>
            /// <param name="identifier"></param>
            public Item(int index, GameObject child, int identifier)
            {
                // Index is the position in the list, while Identifier is the template id passed
                // in; OnCreateItem handlers can use either.
                this.Index = index;
                this.Element = child;
                this.Identifier = identifier;
            }
        }

        /// <summary>
        /// 先頭の余白
        /// </summary>
        [SerializeField, Header("先頭の余白")]
        private float _headerPadding;
        /// <summary>
        /// 末尾の余白
        /// </summary>
        [SerializeField, Header("末尾の余白")]
        private float _footerPadding = 0f;
        /// <summary>
        /// 要素間の余白
        /// </summary>
        [SerializeField, Header("要素間の余白")]
        private float _spacing;

        /// <summary>
        /// リストアイテム
        /// </summary>
        [SerializeField]
        private List<Replica> _replicas = new List<Replica>();

        /// <summary>
        /// 並びの軸方向
        /// </summary>
        [SerializeField]
        private Direction _direction = Direction.Vertical;

        /// <summary>
        /// 生成要素数
        /// </summary>
        [SerializeField]
        private int _forearmCount;

        /// <summary>
        /// リストインデックス配列
        /// </summary>
        private List<Indexed<Replica>> _elements;

        /// <summary>
        /// 対象のスクロールビュー
        /// </summary>
        [HideInInspector, SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// スクロールリストの実体配列
        /// </summary>
        private readonly List<Item> _displayed = new List<Item>();

        /// <summary>
        /// ビューパネル形状
        /// </summary>
        private Vector2 _viewportShape;

        /// <summary>
        /// 要素が生成された時のイベント
        /// </summary>
        public event Action<Item> OnCreateItem;

        /// <summary>
        /// リストの要素ID
        /// </summary>
        public IEnumerable<int> Items
        {
            // A null list reads as empty, and ids that matched no template come back as -1 instead
            // of their original value.
            get => this._elements?.Select(e => e.Index) ?? Enumerable.Empty<int>();
            set
            {
                this._elements =
                (
                    null == value ? null : 
                    value.Select(id =>
                    {
                        // ElementAtOrDefault returns null for a negative id or one past the end of
                        // _replicas, so an unknown id becomes an entry with a null Value.
                        var replica = this._replicas.ElementAtOrDefault(id);

                        // Entries with a null Value stay in the list: they take no length but
                        // still count toward spacing, and no instance is ever created for them.
                        return new Indexed<Replica>
                        {
                            Index = replica != null ? id : -1,
                            Value = replica
                        };
                    }).ToList()
                );

                // Clear runs before Rebuild because Rebuild keeps any instance whose list position
                // is still in range, which would leave instances of the old templates on screen.
                this.Clear();
                this.Rebuild();
            }
        }

        /// <summary>
        /// リストの長さ
        /// </summary>
        public int Count => this._elements?.Count ?? 0;

        /// <summary>
        /// スクロールリストのスクロール軸方向の長さ
        /// </summary>
        public int ScrollOrientedCount => this.Count;

        /// <summary>
        /// Returns true only when the request reaches a supported direction; a null list, a missing
        /// ScrollRect or an index outside 0..Count-1 returns false.
        /// </summary>
        public bool Focus(int index) // 0~1(最小、最大の開始地点)の線形補完だとぴったり来る位置までスクロールしない
        {
            if (this._elements == null)
                return false;

            if (this._scrollRect == null)
                return false;

            var viewport = this._scrollRect.viewport;
            var content = this._scrollRect.content;

            if (0 <= index && index < this.Count)
            {
                // Slot start of the target: the strides of all earlier entries plus one spacing
                // per earlier entry plus the header padding. Example: header 10, strides 100,
                // spacing 5, index 2 gives 10 + 200 + 10 = 220.
                var offset = this._elements.Take(index).Sum(e => e.Value == null ? 0 : e.Value.Stride);
                var spacing = index * this._spacing;
                var position = this._headerPadding + offset + spacing;

                switch(this._direction)
                {
                    case Direction.Vertical:
                    {
                        // Scrollable distance is the part of the content that does not fit in the
                        // viewport; with content 1000 and viewport 400 it is 600.
                        var movableDistance = content.rect.height - viewport.rect.height;
                        if (movableDistance > 0)
                        {
                            // 220 / 600 gives about 0.367; Clamp01 keeps entries near the end from
                            // asking for more than full travel.
                            var scaledPosition = Mathf.Clamp01(position / movableDistance);
                            // Inverted because a vertical normalized position of 1 is the top of a
                            // ScrollRect, so 0.367 becomes about 0.633.
                            this._scrollRect.verticalNormalizedPosition = 1f - scaledPosition;
                        }
                        else
                            this._scrollRect.verticalNormalizedPosition = 1f;

                        return true;
                    }
                    case Direction.Horizontal:
                    {
                        var movableDistance = content.rect.width - viewport.rect.width; // スクロール移動可能幅(ContentのElement配列の余白、つまり移動できる部分の大きさ)
                        if (movableDistance > 0)
                        { // 0 ~ 1
                            // Horizontal normalized position grows left to right, so the scaled
                            // value is used without inversion.
                            var scaledPosition = Mathf.Clamp01(position / movableDistance);
                            this._scrollRect.horizontalNormalizedPosition = scaledPosition;
                        }
                        else
                            this._scrollRect.horizontalNormalizedPosition = 0f;

                        return true;
                    }
                    default:
                        Debug.Log($"[Scroll Multi-Element List] {this._direction} is not supported in {nameof(Focus)}.");
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// リストの表示要素を全て破棄
        /// </summary>
        public void Clear()
        {
            // The predicate always returns true, so every instance is destroyed and the list ends
            // up empty.
            this._displayed.RemoveAll(e =>
            {
                Destroy(e.Element!);
                return true;
            });
        }

        /// <summary>
        /// リストを再描画
        /// </summary>
        public void Rebuild()
        {
            // Without a ScrollRect or a list there is nothing to lay out, and existing instances
            // are left untouched.
            if (this._scrollRect == null)
                return;

            if (this._elements == null)
                return;

            var content = this._scrollRect.content;
            var viewport = this._scrollRect.viewport;

            // Paddings plus one spacing between each neighbouring pair. Example: three entries of
            // stride 100, header 10, footer 20, spacing 5 give 300 + 10 + 20 + 10 = 340.
            var margins = this._headerPadding + this._footerPadding + (this.Count > 0 ? this._spacing * (this.Count - 1) : 0);
            var totalPreferredHeight = this._elements.Sum(e => e.Value != null ? e.Value.Stride : 0) + margins;

            switch (this._direction)
            {
                case Direction.Vertical:
                {
                    // The content is only resized when its height differs, so a rebuild with an
                    // unchanged list does not set the size again.
                    if (!Mathf.Approximately(totalPreferredHeight, content.rect.height))
                        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalPreferredHeight);

                    // 現在位置
                    var positionOffset = viewport.GetVerticalPosition() - content.GetVerticalPosition(); // Viewにピッタリ収まるときは0になる
                    var boxHeight = viewport.GetShape(RectTransform.Axis.Vertical);
                    // The visible window is expressed as a top and a bottom edge measured in
                    // content units, then divided by the content's world scale so it matches the
                    // unscaled slot positions.
                    var viewTopPosition = content.GetShape(RectTransform.Axis.Vertical) - positionOffset;
                    var viewBottomPosition = viewTopPosition - boxHeight;
                    var scaledStartPosition = viewBottomPosition / content.lossyScale.y;
                    var scaledStopPosition = viewTopPosition / content.lossyScale.y;

                    // Builds start and stop for every slot with the same formula as Focus.
                    // Example: header 10, stride 100, spacing 5 gives slot 0 = 10..110 and slot 1
                    // = 115..215. Each slot sums all earlier strides, so the cost grows with the
                    // square of the list length.
                    var spaces = this._elements.Select((self, index) =>
                    {
                        var offset = this._elements.Take(index).Sum(element => element.Value == null ? 0 : element.Value.Stride);
                        var spacing = index * this._spacing;
                        var start = +offset + spacing;
                        var start2 = start + this._headerPadding;
                        var stop = start2 + (self.Value == null ? 0 : self.Value.Stride);
                        return (start: start2, stop);
                    }).ToList();

                    // First slot whose end reaches the lower window edge and last slot whose start
                    // is within the upper edge; FindIndex and FindLastIndex return -1 when no slot
                    // matches.
                    var startIndex = spaces.FindIndex(position => position.stop >= scaledStartPosition);
                    var stopIndex = spaces.FindLastIndex(position => position.start <= scaledStopPosition);


                    var maxIndex = this.Count - 1;
                    // _forearmCount widens the built range on both sides, and the clamp keeps it
                    // inside the list. Example: visible 4..6 with a count of 2 in a list of 8
                    // becomes 2..7.
                    var correctedStartIndex = Mathf.Clamp(startIndex - this._forearmCount, 0, maxIndex);
                    var correctedStopIndex = Mathf.Clamp(stopIndex + this._forearmCount, 0, maxIndex);

                    // Instances still inside the corrected range are kept as they are, without
                    // being moved; only those outside it are destroyed and dropped.
                    this._displayed.RemoveAll(e =>
                    {
                        if (correctedStartIndex <= e.Index && e.Index <= correctedStopIndex)
                            return false;

                        Destroy(e.Element!);
                        return true;
                    });

                    var range = correctedStopIndex - correctedStartIndex + 1;
                    // Only positions without a live instance are created, so scrolling by a small
                    // amount creates just the entries that newly came into range.
                    foreach (var entry in Enumerable.Range(correctedStartIndex, range).Where(index => !this._displayed.Any(v => v.Index == index)))
                    {
                        // ElementAtOrDefault gives a default entry with a null Value for any
                        // position past the end, and the null check below skips it.
                        var element = this._elements.ElementAtOrDefault(entry);
                        if (element.Value != null)
                        {
                            var instance = Instantiate(element.Value.Prefab, content);
                            instance.name = $"item {entry}/{this.Count}(id:{element.Index})";

                            // GetOrAddComponent guarantees a RectTransform, whose rect height is
                            // used for alignment.
                            var instanceRect = instance.GetOrAddComponent<RectTransform>();
                            var componentSize = instanceRect.rect;

                            var space = spaces.ElementAtOrDefault(entry);
                            // Positions are measured down from the content's top edge. Example:
                            // content 340, slot start 10 gives 330 before alignment.
                            var position = content.rect.height - space.start;

                            // エレメント中央の垂直位置が、計上ヘッダ余白から解消したサイズ中央となるように調整
                            // エレメントごとに固有サイズ、全体でヘッダ余白分だけ下に敷き詰める
                            switch (element.Value.Alignment)
                            {
                                // With rect height 80 and stride 100 the slot at start 10 gives
                                // Front 330 - 80 = 250, Center 330 - 40 - 50 = 240, Back 330 - 100
                                // = 230.
                                case Alignment.Front:
                                    position -= componentSize.height;
                                    break;
                                case Alignment.Center:
                                    position -= componentSize.height / 2 + element.Value.Stride / 2;
                                    break;
                                case Alignment.Back:
                                    position -= element.Value.Stride;
                                    break;
                            }

                            instanceRect.SetVerticalLocalPosition(position);

                            // The item is added to _displayed before the event fires, so handlers
                            // already see it in the list.
                            var item = new Item(entry, instance, element.Index);
                            this._displayed.Add(item);
                            // The event fires only when an instance is created, not when a kept
                            // instance stays in range.
                            this.OnCreateItem?.Invoke(item);
                        }
                    }
                    break;
                }
                case Direction.Horizontal:
                {
                    // エレメント配置用のHierarchy全体のサイズ作成

                    if(!Mathf.Approximately(totalPreferredHeight, content.rect.width))
                        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalPreferredHeight);

                    // Viewの位置をスケールに反映
                    // エレメント配置用Hierarchyのローカル位置がWorld座標に影響されるため (Content)
                    // posionOffsetで-X方向にスクロールした時の最初の位置からの偏移分割り出し
                    var contentShape = viewport.GetHorizontalPosition() - content.GetHorizontalPosition();
                    var boxWidth = viewport.GetShape(RectTransform.Axis.Horizontal);
                    // The visible window runs from the left edge offset to that edge plus the
                    // viewport width, scaled the same way as in the vertical case.
                    var viewLeftPosition = contentShape;
                    var viewRightPosition = viewLeftPosition + boxWidth;
                    var scaledStartPosition = viewLeftPosition / content.lossyScale.x;
                    var scaledStopPosition = viewRightPosition / content.lossyScale.x;

                    // Same slot layout as the vertical case, measured from the left edge of the
                    // content.
                    var spaces = this._elements.Select((self, index) =>
                    {
                        var offset = this._elements.Take(index).Sum(element => element.Value == null ? 0 : element.Value.Stride);
                        var spacing = index * this._spacing;
                        var start = offset + spacing;
                        var start2 = +start + this._headerPadding;
                        var stop = start2 + (self.Value == null ? 0 : self.Value.Stride);
                        return (start: start2, stop);
                    }).ToList();

                    // 先頭以外から開始したい場合は先頭の余白の分を足して探す
                    var startIndex = spaces.FindIndex(position => position.stop >= scaledStartPosition);
                    var stopIndex = spaces.FindLastIndex(position => position.start <= scaledStopPosition);

                    var maxIndex = this.Count - 1;
                    var correctedStartIndex = Mathf.Clamp(startIndex - this._forearmCount, 0, maxIndex);
                    var correctedStopIndex = Mathf.Clamp(stopIndex + this._forearmCount, 0, maxIndex);

                    this._displayed.RemoveAll(e =>
                    {
                        if (correctedStartIndex <= e.Index && e.Index <= correctedStopIndex)
                            return false; // 死活判定
                                          // リストの要素の表示インデックスが正常でない時は現在の実体要素は破棄

                        Destroy(e.Element!);
                        return true;
                    });

                    var range = correctedStopIndex - correctedStartIndex + 1;
                    foreach (var entry in Enumerable.Range(correctedStartIndex, range).Where(index => !this._displayed.Any(v => v.Index == index)))
                    {
                        var element = this._elements.ElementAtOrDefault(entry);
                        if (element.Value != null)
                        {
                            var instance = Instantiate(element.Value.Prefab, content);
                            // The name here carries only the position and template id, without the
                            // list length.
                            instance.name = $"item {entry}(id:{element.Index})";

                            var instanceRect = instance.GetOrAddComponent<RectTransform>();

                            var space = spaces.ElementAtOrDefault(entry);

                            // Rect width is what the alignment below uses in this direction.
                            var componentSize = instanceRect.rect;

                            var position = 0f;

                            // エレメント中央の垂直位置が、計上ヘッダ余白から解消したサイズ中央となるように調整
                            // エレメントごとに固有サイズ、全体でヘッダ余白分だけ下に敷き詰める
                            switch (element.Value.Alignment)
                            {
                                // Positions are offsets from the left edge. With slot start 10,
                                // stride 100 and width 80: Front 10, Center 10 - 40 + 50 = 20,
                                // which leaves 10 units on each side, Back 10 + 100 - 80 = 30,
                                // which is flush with the slot's end.
                                case Alignment.Front:
                                    position = space.start;
                                    break;
                                case Alignment.Center:
                                    position = space.start - componentSize.width / 2 + element.Value.Stride / 2;
                                    break;
                                case Alignment.Back:
                                    position = space.start + element.Value.Stride - componentSize.width;
                                    break;
                            }

                            instanceRect.SetHorizontalLocalPosition(position);

                            var item = new Item(entry, instance, element.Index);
                            this._displayed.Add(item);
                            // As in the vertical case, handlers run after the item is added to
                            // _displayed.
                            this.OnCreateItem?.Invoke(item);
                        }
                    }
                    break;
                }
                default:
                    // Any other Direction value only logs a message; nothing is resized or built.
                    Debug.Log($"[Scroll Multi-Element List] {this._direction} is not supported in {nameof(Rebuild)}.");
                    break;
            }
        }

        /// <summary>
        /// リストの提供元を取得
        /// </summary>
        private void Awake()
        {
            // RequireComponent ensures a ScrollRect exists on this object; Start and OnDestroy
            // depend on this field being set here.
            this._scrollRect = this.GetComponent<ScrollRect>();
        }

        /// <summary>
        /// リストの描画更新イベントのバインド
        /// </summary>
        private void Start()
        {
            // Every change of scroll position calls Rebuild, which is what creates and destroys
            // instances while scrolling.
            this._scrollRect.onValueChanged.AddListener(this.OnChangePosition);
            // The viewport size is stored so Update can compare it with the size in the next
            // frame; a missing viewport gives a zero size.
            this._viewportShape = this._scrollRect.viewport ? this._scrollRect.viewport.rect.size : default;
        }

        private void Update()
        {
            // Reads the current viewport size each frame and compares only the component along the
            // scroll axis with the stored size.
            var viewportShape = this._scrollRect.viewport ? this._scrollRect.viewport.rect.size : default;

            switch (this._direction)
            {
                case Direction.Vertical:
                    if (Mathf.Approximately(viewportShape.y, this._viewportShape.y))
                        this.Rebuild();
                    break;
                case Direction.Horizontal:
                    if (Mathf.Approximately(viewportShape.x, this._viewportShape.x))
                        this.Rebuild();
                    break;
            }
            // Stored after the comparison so the next frame compares against this frame's size.
            this._viewportShape = viewportShape;

        }

        /// <summary>
        /// リストの描画更新イベントのバインド解除
        /// </summary>
        private void OnDestroy()
        {
            // Removes the listener that Start added, so a destroyed component is not called on
            // scroll.
            this._scrollRect.onValueChanged.RemoveListener(this.OnChangePosition);
        }

        /// <summary>
        /// リストの描画更新イベント
        /// </summary>
        private void OnChangePosition(Vector2 position)
        {
            this.Rebuild();
        }
    }

    /// <summary>
    /// <see cref="ScrollRect"/> の拡張メソッドを提供する静的クラスです。
    /// </summary>
    public static class ScrollViewSupport
    {
        /// <summary>
        /// スクロールビューの指定された方向に対するスクロール位置を計算
        /// </summary>
        /// <param name="scroll">対象となる<see cref="ScrollRect"/></param>
        /// <param name="direction">
        /// 横方向のスクロールを計算する場合は <see cref="Direction.Horizontal"/>、
        /// 縦方向のスクロールを計算する場合は <see cref="Direction.Vertical"/> を指定
        /// </param>
        /// <param name="position">スクロール位置</param>
        /// <returns>指定された方向の正規化されたスクロール位置</returns>
        public static float CalculateScrollPosition(this ScrollRect scroll, Direction direction, float position)
        {
            // A null ScrollRect gives 0 rather than an exception.
            if (scroll == null)
                return 0f;

            var content = scroll.content;
            var viewport = scroll.viewport;

            switch (direction)
            {
                case Direction.Horizontal:
                {
                    // Both sizes are divided by the content's world scale so the input distance is
                    // compared in content units.
                    var viewportShape = TransformSupport.GetShape(viewport, RectTransform.Axis.Horizontal) / content.lossyScale.x;
                    var contentShape = TransformSupport.GetShape(content, RectTransform.Axis.Horizontal) / content.lossyScale.x;

                    // Overflow is how far the content can move. Example: content 1000, viewport
                    // 400, scale 1 gives 600, so a distance of 300 returns 0.5.
                    var diff = contentShape - viewportShape; // 画面からはみ出る余白

                    // The result is not clamped, so a distance greater than the overflow returns
                    // more than 1, and a negative distance returns less than 0.
                    if (0 < diff)
                        return position / diff;

                    break;
                }
                case Direction.Vertical:
                {
                    var viewportShape = TransformSupport.GetShape(viewport, RectTransform.Axis.Vertical) / content.lossyScale.y;
                    var contentShape = TransformSupport.GetShape(content, RectTransform.Axis.Vertical) / content.lossyScale.y;

                    var diff = contentShape - viewportShape;

                    if (0 < diff)
                        return position / diff;

                    break;
                }
            }

            // Content that fits in the viewport, or an unmatched direction, returns 0.
            return 0f;

        }
        /// <summary>
        /// スクロールリストの直書きで表示位置を指定
        /// </summary>
        /// <param name="scroll">スクロールビュー</param>
        /// <param name="direction">水平または垂直</param>
        /// <param name="position">表示位置</param>
        public static void SetScrollPosition(this ScrollRect scroll, Direction direction, float position)
        {
            // A null ScrollRect leaves nothing to change.
            if (scroll == null)
                return;

            var content = scroll.content;
            var viewport = scroll.viewport;

            switch (direction)
            {
                case Direction.Horizontal:
                {
                    var viewportShape = TransformSupport.GetShape(viewport, RectTransform.Axis.Horizontal) / content.lossyScale.x;
                    var contentShape = TransformSupport.GetShape(content, RectTransform.Axis.Horizontal) / content.lossyScale.x;

                    if (contentShape > viewportShape)
                    {
                        var diff = contentShape - viewportShape;
                        // Same ratio as CalculateScrollPosition, written straight to the
                        // ScrollRect and not clamped.
                        scroll.horizontalNormalizedPosition = position / diff;
                    }
                    else
                        scroll.horizontalNormalizedPosition = 0f;

                    break;
                }
                case Direction.Vertical:
                {
                    var viewportShape = TransformSupport.GetShape(viewport, RectTransform.Axis.Vertical) / content.lossyScale.y;
                    var contentShape = TransformSupport.GetShape(content, RectTransform.Axis.Vertical) / content.lossyScale.y;

                    if (contentShape > viewportShape)
                    {
                        var diff = contentShape - viewportShape;
                        // The ratio is assigned as it is, without the 1 - value inversion that
                        // Focus applies, so it counts from the end where the vertical normalized
                        // position is 0.
                        scroll.verticalNormalizedPosition = position / diff;
                    }
                    else
                        scroll.verticalNormalizedPosition = 1f;

                    break;
                }
            }
        }
    }
}
