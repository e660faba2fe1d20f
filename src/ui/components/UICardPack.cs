/*
 * A draggable card-pack icon. A drag clones the pack, parents the clone under the UICards root and
 * moves it with the pointer. Each drag frame raycasts under the pointer for a UICardDrop and
 * toggles the empty-tube highlight. On release the clone goes to UICards.OpenPack if a drop target
 * was hit, or is destroyed if not. Setup must run before any drag, because the clone's parent and
 * the highlight both come from uicards.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using meldenex.ui.panels;
using meldenex.control;
using meldenex.utils;
using meldenex.data;
using RecyclableListView;

namespace meldenex.ui.components {

	[RequireComponent(typeof (RectTransform))]
	public class UICardPack : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

		public CardPackType type;
		[HideInInspector]
		public int num;
		private UICardDrop _dropTarget;
		private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();
		private bool _isDragging = false;
		private UICardPack _clonePack;
		private RectTransform _draggingObject;
		private UICards uicards;

		public void Setup(UICards cards) {
			uicards = cards;
			UpdateNums();
		}

		public void UpdateNums() {
			num = GameControl.game.gameData.CardPackNum(type);
			// The pack hides itself when game data reports no packs of this type.
			gameObject.SetActive(num > 0);
		}

		public void PlayDropAnimation() {
			uicards.EmptyTube.SetActive(true);
		}

		public void StopDropAnimation() {
			uicards.EmptyTube.SetActive(false);
		}

		public void OnBeginDrag(PointerEventData eventData) {

			// With no packs no clone is made and _isDragging stays false, so OnDrag ignores the
			// rest of the gesture.
			if(num <= 0) {
				return;
			}

			// The copy carries this component too. Its Setup wires it to the same UICards and
			// refreshes its own count.
			GameObject parentObject = Instantiate(gameObject);
			_clonePack = parentObject.GetComponent<UICardPack>();
			_draggingObject = parentObject.GetComponent<RectTransform>();
			_clonePack.Setup(uicards);

			// Passing true keeps the clone's world position when it is reparented. Making it the
			// last sibling draws it above the other UI.
			_draggingObject.SetParent(uicards.transform, true);
			_draggingObject.SetAsLastSibling();

			_isDragging = true;
		}

		public void OnDrag(PointerEventData eventData) {
			if (!_isDragging) {
				return;
			}
			Canvas canvas = _draggingObject.GetComponentInParent<Canvas>();
			Vector3 globalMousePos;
			// Converts the screen pointer into a world point on the canvas plane, through the
			// canvas camera, so the clone tracks the pointer.
			RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.GetComponent<RectTransform>(), eventData.position, canvas.worldCamera, out globalMousePos);
            _draggingObject.position = globalMousePos;
			
			// Do first detection
            _dropTarget = null;
            // The target is cleared before every raycast, so only a drop zone under the pointer in
            // this frame counts. The first hit that carries a UICardDrop wins.
            EventSystem.current.RaycastAll(eventData, _raycastResults);
            for (int index = 0; index < _raycastResults.Count; index++) {
               _dropTarget = _raycastResults[index].gameObject.GetComponent<UICardDrop>();
                if (_dropTarget != null) {
                	_clonePack.PlayDropAnimation();
                    break;
                }
            }

			if(_dropTarget == null) {
				 _clonePack.StopDropAnimation();
			}
		}

		public void OnEndDrag(PointerEventData eventData) {
			_isDragging = false;

			if (_draggingObject == null) {
				return;
			}

			// _dropTarget holds the result of the last OnDrag raycast.
			if (_dropTarget != null) {
				uicards.OpenPack(_clonePack);
				// The clone now belongs to UICards, so it is not destroyed here.
				_clonePack = null;
			} else {
				CancelDrag();
			}
		}

		private void CancelDrag() {
			_isDragging = false;

			Debug.Log("CancelDrag");
			Destroy(_draggingObject.gameObject);
		}
	}
}
