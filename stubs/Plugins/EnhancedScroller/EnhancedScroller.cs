// Replacement for the EnhancedScroller plug-in (EnhancedUI): a list of cell views built from a delegate, with a scroll position and snapping.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);

    /// <summary>
    /// Supplies the scroller's cells: their count, their size along the scroll axis and the views.
    /// </summary>
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int dataIndex;

        public virtual void RefreshCellView()
        {
        }
    }

    /// <summary>
    /// Every cell the delegate counts is a child of the scroller (no viewport culling, no layout).
    /// ScrollPosition is the distance from the start of the first cell to the scroller's leading
    /// edge, which is also the point Snap watches.
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate
        }

        private IEnhancedScrollerDelegate cells;
        private bool reloadPending;

        /// <summary>
        /// Setting it marks the list for a reload, which the next Update does.
        /// </summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get { return cells; }
            set { cells = value; reloadPending = true; }
        }

        public event ScrollerSnappedDelegate scrollerSnapped;

        private readonly List<EnhancedScrollerCellView> active = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabOf = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private readonly List<float> starts = new List<float>();
        private readonly List<float> sizes = new List<float>();
        private float position;

        public float ScrollPosition
        {
            get { return position; }
            set { position = Mathf.Clamp(value, 0, MaxPosition); }
        }

        private float MaxPosition
        {
            get { return starts.Count > 0 ? starts[starts.Count - 1] : 0; }
        }

        /// <summary>
        /// Asks the delegate for every cell again. Cells are reused in order, without being
        /// deactivated, so a reused cell keeps its running coroutines; unused ones are deactivated.
        /// </summary>
        public void ReloadData(bool keepPosition = false, float scrollPositionFactor = 0)
        {
            reloadPending = false;
            recycled.InsertRange(0, active);
            active.Clear();
            starts.Clear();
            sizes.Clear();

            int count = Delegate == null ? 0 : Delegate.GetNumberOfCells(this);
            float start = 0;
            for (int i = 0; i < count; i++)
            {
                float size = Delegate.GetCellViewSize(this, i);
                starts.Add(start);
                sizes.Add(size);
                start += size;
            }
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                cell.dataIndex = i;
                active.Add(cell);
            }
            foreach (EnhancedScrollerCellView cell in recycled)
            {
                if (cell != null)
                    cell.gameObject.SetActive(false);
            }

            ScrollPosition = keepPosition ? position : scrollPositionFactor * MaxPosition;
        }

        private void Update()
        {
            if (reloadPending)
                ReloadData();
        }

        /// <summary>
        /// A cell made from the prefab: an unused one when there is one, else a new copy.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            for (int i = 0; i < recycled.Count; i++)
            {
                EnhancedScrollerCellView cell = recycled[i];
                if (cell != null && prefabOf[cell] == cellPrefab)
                {
                    recycled.RemoveAt(i);
                    cell.transform.SetAsLastSibling();
                    cell.gameObject.SetActive(true);
                    return cell;
                }
            }

            EnhancedScrollerCellView view = Instantiate(cellPrefab);
            view.transform.SetParent(transform, false);
            view.gameObject.SetActive(true);
            prefabOf[view] = cellPrefab;
            return view;
        }

        /// <summary>
        /// Puts the point at cellOffset (0..1) of the cell at the leading edge; the scroller
        /// offset has no viewport to apply to.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true, TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null)
        {
            if (starts.Count > 0)
            {
                int i = Mathf.Clamp(dataIndex, 0, starts.Count - 1);
                ScrollPosition = starts[i] + cellOffset * sizes[i];
            }
            if (jumpComplete != null)
                jumpComplete();
        }

        /// <summary>
        /// Aligns the cell under the leading edge to it and reports that cell.
        /// </summary>
        public void Snap()
        {
            if (starts.Count == 0)
                return;

            int i = starts.Count - 1;
            while (i > 0 && starts[i] > position)
                i--;
            position = starts[i];
            if (scrollerSnapped != null)
                scrollerSnapped(this, i, i);
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cell in active)
                cell.RefreshCellView();
        }
    }
}
