// Stand-in for the InfiniteScroll plug-in: a scroll list that builds a fixed number of rows from an
// item prefab under its content and recycles them as the content moves, handing each row its data
// index through onUpdateItem (onSetupItem once the rows are built).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InfiniteScroll : UIBehaviour
{
	public enum Direction
	{
		Vertical,
		Horizontal,
	}

	[Serializable]
	public class OnItemPositionChange : UnityEvent<int, GameObject> { }

	[SerializeField]
	RectTransform itemPrototype;

	[SerializeField]
	float itemScale = 100f;

	[SerializeField]
	float itemScalePerpendicular = 100f;

	// Rows built, and items in each row across the scroll.
	public int m_instantateItemCount = 9;
	public int m_instantateItemPerpendicularCount = 1;

	public Direction direction;

	public OnItemPositionChange onUpdateItem = new OnItemPositionChange();
	public UnityEvent onSetupItem = new UnityEvent();

	// Row by row; the items of one row follow each other.
	[NonSerialized]
	public List<RectTransform> m_itemList = new List<RectTransform>();

	int[] m_RowOfSlot = new int[0];
	RectTransform m_Content;

	public float ItemScale
	{
		get { return itemScale; }
	}

	public void SetItemScale(float scale)
	{
		itemScale = scale;
	}

	public void SetItemScalePerpendicular(float scale)
	{
		itemScalePerpendicular = scale;
	}

	public void SetItemPrefab(GameObject prefab)
	{
		itemPrototype = prefab.GetComponent<RectTransform>();
	}

	public void Init()
	{
		m_Content = GetComponent<RectTransform>();
		int rows = Mathf.Max(m_instantateItemCount, 0);
		int cols = Mathf.Max(m_instantateItemPerpendicularCount, 1);

		if (itemPrototype.parent == m_Content) {
			// A prototype placed under the content is only a model for the rows.
			itemPrototype.gameObject.SetActive(false);
		}
		for (int i = 0; i < rows * cols; i++) {
			RectTransform item = Instantiate(itemPrototype.gameObject, m_Content, false).GetComponent<RectTransform>();
			item.name = itemPrototype.name + "_" + i;
			item.gameObject.SetActive(true);
			m_itemList.Add(item);
		}
		onSetupItem.Invoke();

		m_RowOfSlot = new int[rows];
		for (int slot = 0; slot < rows; slot++) {
			m_RowOfSlot[slot] = slot;
			PlaceRow(slot);
		}
	}

	// Hands every row its index again (the data changed).
	public void RefreshAllItem()
	{
		for (int slot = 0; slot < m_RowOfSlot.Length; slot++) {
			PlaceRow(slot);
		}
	}

	void LateUpdate()
	{
		int rows = m_RowOfSlot.Length;
		if (rows == 0 || m_Content == null || itemScale <= 0f) {
			return;
		}
		// The first row in view; the rows shown are first .. first + rows - 1, row r in slot r mod rows.
		float scrolled = direction == Direction.Vertical ? m_Content.anchoredPosition.y : -m_Content.anchoredPosition.x;
		int first = Mathf.FloorToInt(scrolled / itemScale);
		for (int slot = 0; slot < rows; slot++) {
			int row = first + (((slot - first) % rows) + rows) % rows;
			if (m_RowOfSlot[slot] != row) {
				m_RowOfSlot[slot] = row;
				PlaceRow(slot);
			}
		}
	}

	void PlaceRow(int slot)
	{
		int cols = Mathf.Max(m_instantateItemPerpendicularCount, 1);
		int row = m_RowOfSlot[slot];
		for (int col = 0; col < cols; col++) {
			RectTransform item = m_itemList[slot * cols + col];
			if (direction == Direction.Vertical) {
				item.anchoredPosition = new Vector2(itemScalePerpendicular * col, -itemScale * row);
			} else {
				item.anchoredPosition = new Vector2(itemScale * row, -itemScalePerpendicular * col);
			}
			onUpdateItem.Invoke(row * cols + col, item.gameObject);
		}
	}
}
