using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The game's UI classes running on the stand-in's UI, event and frame-loop parts.
public class UnityUiTests
{
	static RectTransform NewRect(string name, Transform parent, Vector2 size)
	{
		var go = new GameObject(name, typeof(RectTransform));
		var rect = (RectTransform)go.transform;
		if (parent != null) rect.SetParent(parent, false);
		rect.sizeDelta = size;
		return rect;
	}

	static PointerEventData Pointer(Vector2 position)
	{
		return new PointerEventData(EventSystem.current) { position = position };
	}

	// A list item's ThrowEventRoot hands its drag to the list above it, which scrolls.
	[Fact]
	public void DragOnAListItemScrollsTheList()
	{
		StandInLoop.Reset();
		RectTransform view = NewRect("View", null, new Vector2(100f, 100f));
		var scroll = view.gameObject.AddComponent<ScrollRect>();
		RectTransform content = NewRect("Content", view, new Vector2(100f, 400f));
		scroll.content = content;
		RectTransform item = NewRect("Item", content, new Vector2(100f, 50f));
		item.gameObject.AddComponent<ThrowEventRoot>();

		ExecuteEvents.Execute(item.gameObject, Pointer(Vector2.zero), ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(item.gameObject, Pointer(new Vector2(0f, 50f)), ExecuteEvents.dragHandler);
		Assert.Equal(new Vector2(0f, 50f), content.anchoredPosition);
	}

	// A ThrowEventRoot switched off keeps its events to itself.
	[Fact]
	public void ThrowEventRootSwitchedOffDoesNotScrollTheList()
	{
		StandInLoop.Reset();
		RectTransform view = NewRect("View", null, new Vector2(100f, 100f));
		var scroll = view.gameObject.AddComponent<ScrollRect>();
		RectTransform content = NewRect("Content", view, new Vector2(100f, 400f));
		scroll.content = content;
		RectTransform item = NewRect("Item", content, new Vector2(100f, 50f));
		item.gameObject.AddComponent<ThrowEventRoot>().SetThrowEventRootEnable(false);

		ExecuteEvents.Execute(item.gameObject, Pointer(Vector2.zero), ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(item.gameObject, Pointer(new Vector2(0f, 50f)), ExecuteEvents.dragHandler);
		Assert.Equal(Vector2.zero, content.anchoredPosition);
	}

	// Pressing a control selects it, and the game's event system reports the selected object's tag.
	[Fact]
	public void PressedControlIsTheSelectionThatCustomEventSystemChecksByTag()
	{
		StandInLoop.Reset();
		var system = new GameObject("EventSystem").AddComponent<CustomEventSystem>();
		Assert.Same(system, CustomEventSystem.Instance);
		RectTransform button = NewRect("Button", null, new Vector2(100f, 40f));
		button.gameObject.tag = GameDefine.TAG.NONE.ToString();
		var control = button.gameObject.AddComponent<Button>();
		Assert.False(system.IsSelectObjectTag(GameDefine.TAG.NONE));

		control.interactable = false;
		ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerDownHandler);
		Assert.False(system.IsSelectObjectTag(GameDefine.TAG.NONE));

		control.interactable = true;
		ExecuteEvents.Execute(button.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerDownHandler);
		Assert.True(system.IsSelectObjectTag(GameDefine.TAG.NONE));
	}

	// A pointer with no touch, such as a mouse, that drags across an EventButton before releasing does not click it.
	[Fact]
	public void MouseDragAcrossAnEventButtonCancelsItsClick()
	{
		StandInLoop.Reset();
		RectTransform rect = NewRect("Button", null, new Vector2(100f, 40f));
		var button = rect.gameObject.AddComponent<EventButton>();
		int clicks = 0;
		button.SetPointerClickProc(() => clicks++);

		ExecuteEvents.Execute(rect.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(rect.gameObject, Pointer(Vector2.zero), ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(rect.gameObject, Pointer(new Vector2(200f, 0f)), ExecuteEvents.dragHandler);
		ExecuteEvents.Execute(rect.gameObject, Pointer(new Vector2(200f, 0f)), ExecuteEvents.pointerClickHandler);
		Assert.Equal(0, clicks);
	}

	// A click on an EventButton calls its proc and, when flagged, also reaches the handler above it; a button that is not interactable ignores it.
	[Fact]
	public void ClickOnEventButtonCallsItsProcAndForwardsWhenFlagged()
	{
		StandInLoop.Reset();
		RectTransform panel = NewRect("Panel", null, new Vector2(300f, 300f));
		int panelClicks = 0;
		panel.gameObject.AddComponent<Button>().onClick.AddListener(() => panelClicks++);
		RectTransform rect = NewRect("Button", panel, new Vector2(100f, 40f));
		var button = rect.gameObject.AddComponent<EventButton>();
		GameObject clicked = null;
		button.SetPointerClickProc((go, data) => clicked = go);

		ExecuteEvents.Execute(rect.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
		Assert.Same(rect.gameObject, clicked);
		Assert.Equal(0, panelClicks);

		button.SetThrowEventFlag(typeof(IPointerClickHandler), true);
		ExecuteEvents.Execute(rect.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
		Assert.Equal(1, panelClicks);

		clicked = null;
		button.interactable = false;
		ExecuteEvents.Execute(rect.gameObject, Pointer(Vector2.zero), ExecuteEvents.pointerClickHandler);
		Assert.Null(clicked);
		Assert.Equal(1, panelClicks);
	}

	// An overlay canvas raycasts with no camera: a rect filter keeps the touches inside its rect and drops the others.
	[Fact]
	public void RectFilterOnAnOverlayCanvasKeepsOnlyTouchesInsideItsRect()
	{
		StandInLoop.Reset();
		RectTransform panel = NewRect("Panel", null, new Vector2(200f, 100f));
		panel.position = new Vector3(300f, 200f, 0f);
		var rect = new CanvasRaycastFilter.FilterRect();
		rect.SetRectTransform(panel);
		rect.SetSize(new Vector2(200f, 100f));
		var filter = panel.gameObject.AddComponent<CanvasRaycastFilter>();
		filter.SetFilter(rect);

		Assert.True(filter.IsRaycastLocationValid(new Vector2(300f, 200f), null));
		Assert.False(filter.IsRaycastLocationValid(new Vector2(450f, 200f), null));
	}
}
