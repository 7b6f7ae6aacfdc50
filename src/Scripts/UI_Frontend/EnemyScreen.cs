/*
 * Lets the player pick one enemy card from a list supplied by SetEnemies, then reports the choice
 * through the onEnemySelected callback. Showing the screen rebuilds the cards in a coroutine, and
 * Update handles click selection by raycast. The confirm button returns to the HUD, fires the
 * callback once and clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScreen : GameScreen
{
		public UIGrid grid;
		public UIButton buttonSelect;
		public OnEnemySelected onEnemySelected;
		
		private List<CardMulti> cards = new List<CardMulti>();
		private List<Enemy> enemyList;
		private CardMulti currentEnemy;
		private CardMulti hoveredEnemy;
		
		public override void AddEventDelegates()
		{
				base.AddEventDelegates();
				EventDelegate.Add(buttonSelect.onClick, OnConfirmClick);
		}
		
		public override void RemoveEventDelegates()
		{
				base.RemoveEventDelegates();
				EventDelegate.Remove(buttonSelect.onClick, OnConfirmClick);
		}
		
		public override void SetActive(bool b)
		{
				base.SetActive(b);

				// Interface objects get the opposite state, so they are switched off while this
				// screen is showing.
				InterfaceManager.instance.SetInterfaceObjectState(!b);

				if(b)
				{
                    currentEnemy = null;
						buttonSelect.isEnabled = false;
						// enemyList must already be set through SetEnemies, because the coroutine
						// iterates it.
						StartCoroutine(CoSetEnemies());
				}
		}

		public void SetEnemies(List<Enemy> enemies)
		{
				enemyList = enemies;
		}
		
		IEnumerator CoSetEnemies()
		{
				ClearEnemies();
				// Destroy takes effect at the end of the frame, so waiting one frame lets the old
				// cards go before the new ones are added and the grid is repositioned.
				yield return null;
				
				foreach (Enemy e in enemyList)
				{
						CardMulti card = PrefabManager.instance.InstantiatePrefab(
								"MultiCard_Prefab", false).GetComponent<CardMulti>();
						card.SetCard(e);
						card.transform.parent = grid.transform;
						card.transform.localScale = Vector3.one;
						card.transform.localPosition = Vector3.zero;

						cards.Add(card);
				}

				grid.Reposition();
		}
		
		void SelectEnemy(CardMulti e)
		{
				currentEnemy = e;
		}
		
		void ClearEnemies()
		{
				foreach (CardMulti card in cards)
				{
						GameObject.Destroy(card.gameObject);
				}
				
				cards.Clear();
		}
		
		public delegate void OnEnemySelected(Enemy enemy);
		
		void OnConfirmClick()
		{
				UIManager.instance.SetActiveScreen("HudScreen");

				if (onEnemySelected != null)
				{
						Debug.Log(onEnemySelected);
						// currentEnemy is non-null here because the confirm button is only enabled
						// while a card is selected. The callback is cleared so it runs once per
						// selection.
						onEnemySelected(currentEnemy.card);
						onEnemySelected = null;
				}

                InterfaceManager.instance.PlayNextAnimation();
		}
		
		void Update()
		{
				RaycastHit hit;
				Ray ray = UIManager.instance.GetScreenRay();
				Physics.Raycast(ray, out hit);
				
				CardMulti c = null;
		
				if (hit.collider != null)
				{
						c = hit.collider.gameObject.GetComponent<CardMulti>();
				}

				if (Input.GetMouseButtonDown(0))
				{
						// Clicks on empty space or on a card that is still animating are ignored.
						// Clicking the selected card again deselects it and disables confirm, and
						// clicking another card swaps the selection.
						if (c == null || c.animating)
						{
								return;
						}

						if (currentEnemy == c)
						{
								c.Deselect(true);
								currentEnemy = null;
								buttonSelect.isEnabled = false;
						}
						else
						{
								if (currentEnemy != null)
								{
										currentEnemy.Deselect(false);
								}
								currentEnemy = c;
								currentEnemy.Select();

								buttonSelect.isEnabled = true;
						}
				}
		}
}
