/*
 * Lays out active children as fixed-size cells in centred rows. Each full row splits the width
 * evenly, and a shorter last row spreads its few cells across the whole width.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class CenterAlignGroup : LayoutGroup {
	public float ElementWidth;
	public float ElementHeight;
	public float VerticalSpacing;

	public int perRow;
	public int rows;

	private int _childCount;

	public override void CalculateLayoutInputVertical() {
		UpdateRows ();

		SetLayoutInputForAxis(ElementHeight, (ElementHeight + VerticalSpacing) * rows - VerticalSpacing, 0, 1);
	}

	private void UpdateRows () {
		_childCount = 0;
		foreach (RectTransform child in rectTransform) {
			if (!child.gameObject.activeSelf) {
				continue;
			}

			_childCount++;
		}

		// The column count is the number of whole cells that fit, capped at the child count and at
		// least 1. Rows is the ceiling of children divided by that count. For example, a width of
		// 500, a cell width of 100 and 7 children give 5 per row and 2 rows.
		perRow = (int)Math.Min(rectTransform.sizeDelta.x / ElementWidth, _childCount);
		if (perRow == 0) {
			perRow++;
		}

		rows = _childCount / perRow + 1;
		if (_childCount % perRow == 0) {
			rows--;
		}
	}

	public override void SetLayoutHorizontal() {
		UpdateRows();

		var index = 0;
		foreach (RectTransform child in rectTransform) {
			if (!child.gameObject.activeSelf) {
				continue;
			}

			var spacePerRow = rectTransform.sizeDelta.x / perRow;
			var horizontal = index % perRow;

			// In that example the first row starts at 0, 100, 200 and so on. The last row holds 2
			// cells, so its slots are 250 wide, giving left edges of 75 and 325.
			if (_childCount % perRow > 0 && perRow * (rows - 1) <= index) {
				spacePerRow = rectTransform.sizeDelta.x / (_childCount % perRow);
			}

			var left = spacePerRow / 2f + spacePerRow * horizontal - ElementWidth / 2f;

			SetChildAlongAxis(child, 0, left, ElementWidth);
			
			index++;
		}
	}

	public override void SetLayoutVertical() {
		// This relies on the `perRow` value computed during the horizontal pass, which Unity's
		// layout system runs before the vertical one.
		var index = 0;
		foreach (RectTransform child in rectTransform) {
			if (!child.gameObject.activeSelf) {
				continue;
			}

			var vertical = index / perRow;
			var top = (ElementHeight + VerticalSpacing) * vertical;
			if (vertical == 0) {
				top = (ElementHeight) * vertical;
			}

			SetChildAlongAxis(child, 1, top, ElementHeight);
			index++;
		}
	}
}
