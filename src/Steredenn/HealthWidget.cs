/*
 * Draws the player's health as a row of cell sprites under grid. On damage or heal, it waits 0.1
 * s, then pulses the TweenScale on this object and redraws the cells. At 1 HP or less, the whole
 * grid blinks by changing its alpha every frame. Cells beyond the player's starting HP are
 * disabled. Full cells get a full sprite, the partly filled cell gets a half sprite, the rest get
 * an empty sprite, and the first four cells use the important set.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class HealthWidget : MonoBehaviour {
		
		private const int DEFAULT_MAX_HP = 10;

		public static readonly string HEALTH_NORMAL         = "Health_Normal";
		public static readonly string HEALTH_NORMAL_HALF    = "Health_Normal_Half";
		public static readonly string HEALTH_IMPORTANT      = "Health_Important";
		public static readonly string HEALTH_IMPORTANT_HALF = "Health_Important_Half";
		public static readonly string HEALTH_EMPTY          = "Health_Empty";

		public UIWidget grid;

		private UISprite[] cells;
		private TweenScale scale;
		private PlayerScript player;

		private bool isBlinking;
		private float blinkDirection = -1;
		private float blinkAlpha = 1;
		
		private void Awake() {
			if (this.grid == null) {
				Logger.LogError(this + ": `HealthWidget` has no `UIWidget` grid component.", "red");
			}
			this.cells = this.grid.GetComponentsInChildren<UISprite>();

			this.scale = this.GetComponent<TweenScale>();
			if (this.scale == null) {
				Logger.LogError(this + ": `HealthWidget` has no `TweenScale` component.", "red");
			}
		}

		private void Start() {
			this.player = FindObjectOfType<PlayerScript>();
			this.UpdateHealth();
			
			if (this.player != null) {
				// Handlers are added only when a PlayerScript was found; with none, the cells are
				// never updated.
				this.player.Health.OnDamage += (health, obj) => this.UpdateAndAnimateHealth();
				this.player.Health.OnHeal += health => this.UpdateAndAnimateHealth();
			}
		}

		private void Update() {
			if (this.isBlinking) {
				// The direction flips once alpha leaves the 0 to 1 range, so it overshoots by up
				// to one step. At 0.05 per frame, one sweep takes about 20 frames, so the blink
				// speed depends on the frame rate.
				if (this.blinkAlpha > 1 || this.blinkAlpha < 0) {
					this.blinkDirection = -this.blinkDirection;
				}
				this.blinkAlpha += 0.05f * this.blinkDirection;
				this.grid.alpha = this.blinkAlpha;
			}
		}

		public void RefreshTotal() {
			this.UpdateAndAnimateHealth();
		}
		
		private void UpdateAndAnimateHealth() {
			if (!this.gameObject.activeInHierarchy) {
				return;
			}

			// The pulse and the redraw both happen 0.1 s after the health event.
			this.StartCoroutine(Timer.Start(0.1f, () => {
				this.Animate();
				this.UpdateHealth();
			}));
		}

		private void UpdateHealth() {
			if (this.player != null) {
				float health = this.player.Health.hp;
				
				this.ChangeCells(this.cells, health);
				this.ManageBlink(health);
			}
		}

		private void ManageBlink(float health) {
			// At 1 HP or less the grid blinks. Above that, blinking stops and alpha is set to 1,
			// because Update would otherwise leave it partly faded.
			if (health <= 1) {
				this.isBlinking = true;
			} else {
				this.isBlinking = false;
				this.grid.alpha = 1;
			}
		}

		private void Animate() {
			if (this.scale != null) {
				this.scale.enabled = true;
				this.scale.ResetToBeginning();
				this.scale.PlayForward();
			}
		}

		private void ChangeCells(UISprite[] cells, float health) {
			// Workaround to find max HP value.
			float maxHP = this.player.Health.StartHP <= 0 ? DEFAULT_MAX_HP : this.player.Health.StartHP;
			for (int i = 0; i < cells.Length; i++) {
				UISprite cell = cells[i];
				// Cells past maxHP are disabled but still get a sprite assigned.
				cell.enabled = i < maxHP;
				if (health > i) {
					// (int)(i - health) is 0 only for the cell that health partly covers. For
					// example, with 3.5 HP, cells 0 to 2 give -3, -2 and -1 and are full, cell 3
					// gives (int)(-0.5) = 0 and gets a half sprite, and cells 4 and up are empty.
					// With a whole number such as 3, no cell reaches this case.
					if ((int) (i - health) == 0) {
						cell.spriteName = this.GetHealthSprite(i, this.IsRound(health));
					} else {
						cell.spriteName = this.GetHealthSprite(i);
					}
				} else {
					cell.spriteName = HEALTH_EMPTY;
				}
			}
		}

		private string GetHealthSprite(int cell, bool complete = true) {
			// Cells 0 to 3 use the important sprites, and cells from 4 onward use the normal ones.
			if (cell >= 4) {
				return complete ? HEALTH_NORMAL : HEALTH_NORMAL_HALF;
			}
			else {
				return complete ? HEALTH_IMPORTANT : HEALTH_IMPORTANT_HALF;
			}
		}
		
		private bool IsRound(float number) {
			// The fractional part is compared against double.Epsilon, so only an exact whole
			// number counts as round.
			return Mathf.Abs(number - (int) number) < double.Epsilon;
		}
	}
}
