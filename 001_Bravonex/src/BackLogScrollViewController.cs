/*
 * Shows the backlog as a recycled list. Each item is built into reserveParent, placed above or
 * below the shown run on the next Update, and destroyed once it drifts more than two view heights
 * away. Movement of the dummy is copied onto the real content, and the content is shifted back by
 * a whole view height whenever it strays that far, keeping coordinates small. When scrolling
 * settles, the item near the view's lower half loads its scene preview. Closing jumps to that item
 * unless an item was tapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bravonex;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class BackLogScrollViewController : MonoBehaviour
{
	/// <summary>
	/// Links a backlog index to its created object, so neighbours can be requested as index minus
	/// or plus one.
	/// </summary>
	private class Pair
	{
		public int index;

		public GameObject itemObject;

		public Pair(int index, GameObject itemObject)
		{
			this.index = index;
			this.itemObject = itemObject;
		}
	}

	[SerializeField]
	private float padding = 10f;

	[SerializeField]
	private float space = 30f;

	[SerializeField]
	private GameObject reserveParent;

	[SerializeField]
	private GameObject trueContent;

	[SerializeField]
	private BackLogDummyTransformer dummy;

	private BacklogManager backLogManager;

	private float scrollViewHeight;

	private float initialContentY;

	/// <summary>
	/// Each holds at most one built item waiting to be placed; Update places it and clears it.
	/// </summary>
	private Pair topReserve;

	private Pair bottomReserve;

	private RectTransform content;

	private List<Pair> showingItemList = new List<Pair>();

	private bool updateTexture = true;

	private Pair currentTemporaryTexturesItem;

	private IEnumerator periodicUpdateCoroutine;

	/// <summary>
	/// Cleared when an item is tapped, so OnDestroy does not start a second jump.
	/// </summary>
	private bool jumpOnDestroy = true;

	private BacklogManager.Item currentItemOfTemporaryTexture;

	private void Awake()
	{
		backLogManager = NovelController.Instance.CallBacklog();
	}

	private void Start()
	{
		scrollViewHeight = GetComponent<RectTransform>().rect.height;
		content = trueContent.GetComponent<RectTransform>();
		content.sizeDelta = new Vector2(0f, scrollViewHeight * 5f);
		initialContentY = content.anchoredPosition.y;
		// Starts from the current log line, or 0 if the index is negative. Because the list is
		// empty, Update places it relative to half the view height.
		AddReserve(true, Math.Max(backLogManager.CurrentLog.CurrentIndex, 0));
		dummy.OnScroll += OnDummyScrolled;
	}

	private void OnDestroy()
	{
		NovelTemporaryImage.Instance.FinishChasingBacklog();
		if (jumpOnDestroy)
		{
			GameObject blockScreen = ralviRenTouchBlockScreen.Block();
			// A touch-blocking screen stays up until the jump reports completion.
			currentItemOfTemporaryTexture.Jump(delegate
			{
				UnityEngine.Object.Destroy(blockScreen);
			});
		}
		backLogManager.Close();
	}

	/// <summary>
	/// Moves the real content by the dummy's movement this frame, so the content follows the drag
	/// while ScrollAll can shift it on its own.
	/// </summary>
	private void OnDummyScrolled(Vector2 scrolledAmount)
	{
		Vector2 anchoredPosition = trueContent.GetComponent<RectTransform>().anchoredPosition;
		anchoredPosition += scrolledAmount;
		trueContent.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// An index below 0 means the oldest item is shown, so the dummy's top is pinned padding above
	/// it, or at half the view height if the item lies lower. An index past the end pins the
	/// dummy's bottom padding below the last item. Update may call this every frame at an end, and
	/// FixEdge ignores the repeats.
	/// </summary>
	private void AddReserve(bool isTop, int itemIndex)
	{
		if (itemIndex < 0)
		{
			float topItemY = AnchoredPositionYFromThis(showingItemList[0].itemObject);
			dummy.FixEdge(isUpperSide: true, (!(topItemY > scrollViewHeight / 2f)) ? (scrollViewHeight / 2f) : (topItemY + padding));
			return;
		}
		if (itemIndex > backLogManager.CurrentLog.Items.Count() - 1)
		{
			RectTransform lastItemRect = showingItemList.Last().itemObject.GetComponent<RectTransform>();
			float lastItemY = AnchoredPositionYFromThis(lastItemRect.gameObject);
			dummy.FixEdge(isUpperSide: false, lastItemY - lastItemRect.rect.height - padding);
			return;
		}
		if (itemIndex >= 0 && itemIndex <= backLogManager.CurrentLog.Items.Count() - 1)
		{
			BacklogManager.Item item = backLogManager.CurrentLog.Item(itemIndex);
			GameObject itemObject = BackLogItem.Create(reserveParent, item.Speaker, item.Text, delegate
			{
			});
			itemObject.GetComponent<Button>().onClick.AddListener(delegate
			{
				// Tapping jumps to that item, then destroys this view's parent object, which
				// triggers OnDestroy with jumpOnDestroy already false.
				GameObject blockScreen = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
				jumpOnDestroy = false;
				item.Jump(delegate
				{
					UnityEngine.Object.Destroy(blockScreen);
					UnityEngine.Object.Destroy(base.transform.parent.gameObject);
				});
			});
			if (isTop)
			{
				topReserve = new Pair(itemIndex, itemObject);
			}
			else
			{
				bottomReserve = new Pair(itemIndex, itemObject);
			}
		}
	}

	private void Update()
	{
		if (topReserve != null)
		{
			topReserve.itemObject.GetComponent<RectTransform>().SetParent(trueContent.transform);
			RectTransform topRect = topReserve.itemObject.GetComponent<RectTransform>();
			if (showingItemList.Count() == 0)
			{
				topRect.anchoredPosition = new Vector2(0f, padding + topRect.rect.height - scrollViewHeight / 2f);
			}
			else
			{
				// anchoredPosition.y is an item's top edge, as the bottom placement below
				// subtracts height from it. New items stack space apart from their neighbour.
				topRect.anchoredPosition = new Vector2(0f, space + topRect.rect.height + showingItemList[0].itemObject.GetComponent<RectTransform>().anchoredPosition.y);
			}
			showingItemList.Insert(0, topReserve);
			topReserve = null;
		}
		if (bottomReserve != null)
		{
			bottomReserve.itemObject.GetComponent<RectTransform>().SetParent(trueContent.transform);
			RectTransform bottomRect = bottomReserve.itemObject.GetComponent<RectTransform>();
			RectTransform lastRect = showingItemList.Last().itemObject.GetComponent<RectTransform>();
			bottomRect.anchoredPosition = new Vector2(0f, lastRect.anchoredPosition.y - lastRect.rect.height - space);
			showingItemList.Add(bottomReserve);
			bottomReserve = null;
		}
		if (showingItemList.Count == 0)
		{
			return;
		}
		// At most one item per side is requested per frame while the outermost item is within two
		// view heights minus padding.
		if (AnchoredPositionYFromThis(showingItemList[0].itemObject) < scrollViewHeight * 2f - padding)
		{
			AddReserve(true, showingItemList[0].index - 1);
		}
		if (AnchoredPositionYFromThis(showingItemList.Last().itemObject) > padding - scrollViewHeight * 2f)
		{
			AddReserve(false, showingItemList.Last().index + 1);
		}
		// For example, with an 800-high view, content that has moved 900 below its start triggers
		// ScrollAll(-800). Children drop 800 and content rises 800, so nothing visibly moves.
		float scrolledDistance = initialContentY - content.anchoredPosition.y;
		if (scrolledDistance > scrollViewHeight)
		{
			ScrollAll(0f - scrollViewHeight);
		}
		else if (scrolledDistance < 0f - scrollViewHeight)
		{
			ScrollAll(scrollViewHeight);
		}
		UpdateTemporaryTextureRoutine();
	}

	/// <summary>
	/// A squared speed of 0.01 is the threshold. On coming to rest, the preview loads once and the
	/// periodic loop stops. Once moving, the preview refreshes immediately and then every 5
	/// seconds.
	/// </summary>
	private void UpdateTemporaryTextureRoutine()
	{
		if (updateTexture)
		{
			if (GetComponent<ScrollRect>().velocity.sqrMagnitude < 0.01f)
			{
				updateTexture = false;
				UpdateTexture();
				if (periodicUpdateCoroutine != null)
				{
					StopCoroutine(periodicUpdateCoroutine);
				}
			}
		}
		else if (GetComponent<ScrollRect>().velocity.sqrMagnitude > 0.01f)
		{
			updateTexture = true;
			periodicUpdateCoroutine = PeriodicUpdateTexture();
			StartCoroutine(periodicUpdateCoroutine);
		}
	}

	private IEnumerator PeriodicUpdateTexture()
	{
		while (true)
		{
			UpdateTexture();
			yield return new WaitForSeconds(5f);
		}
	}

	private void UpdateTexture()
	{
		// Takes the lowest listed item whose bottom, offset by the content position, is still
		// above minus half the view height.
		Pair pair = (from item in showingItemList
			where item.itemObject.GetComponent<RectTransform>().Edges().bottom + content.anchoredPosition.y > (0f - scrollViewHeight) / 2f
			select item).LastOrDefault();
		currentItemOfTemporaryTexture = backLogManager.CurrentLog.Item(pair.index);
		currentItemOfTemporaryTexture.Load(delegate(RenderTexture renderTexture)
		{
			NovelTemporaryImage.Instance.SetTexture(renderTexture);
		});
	}

	/// <summary>
	/// Children and content move by opposite amounts, so the screen is unchanged. Children more
	/// than two view heights from the origin are then destroyed and removed from showingItemList;
	/// Update rebuilds them as they come back into range.
	/// </summary>
	private void ScrollAll(float contentDelta)
	{
		foreach (Transform child in content.transform)
		{
			child.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, child.GetComponent<RectTransform>().anchoredPosition.y + contentDelta);
		}
		content.anchoredPosition = new Vector2(0f, content.anchoredPosition.y - contentDelta);
		List<Transform> deleting = new List<Transform>();
		foreach (Transform child in content.transform)
		{
			RectTransform childRect = child.GetComponent<RectTransform>();
			if (childRect.anchoredPosition.y > scrollViewHeight * 2f || childRect.anchoredPosition.y < (0f - scrollViewHeight) * 2f)
			{
				deleting.Add(child);
			}
		}
		showingItemList = (from item in showingItemList
			where !deleting.Select((Transform del) => del.gameObject).Contains(item.itemObject)
			select item).ToList();
		foreach (Transform deletingTransform in deleting)
		{
			UnityEngine.Object.Destroy(deletingTransform.gameObject);
		}
	}

	/// <summary>
	/// Undoes the scroll since Start, so thresholds against scrollViewHeight are measured from the
	/// view rather than from the shifting content.
	/// </summary>
	private float AnchoredPositionYFromThis(GameObject targetObject)
	{
		return targetObject.GetComponent<RectTransform>().anchoredPosition.y - (initialContentY - content.anchoredPosition.y);
	}
}
