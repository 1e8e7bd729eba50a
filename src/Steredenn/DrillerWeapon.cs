using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Weapon with a rotary cannon-like shape and damaging area 
	/// around.
	/// This base DrillerWeapon behaves like a classic weapon : the player can 
	/// maintain the weapon button to keep dealing damages; The weapon does 
	/// not inflict damages when not firing.
	/// </summary>
	public class DrillerWeapon : WeaponScript 
	{
		#region Inner declarations

		/// <summary>
		/// Prefab containing the Driller effect.
		/// When started, such an effect should trigger the rotating driller animation
		/// of the weapon. Damages infliction is handled in VrilleShot and its subprefabs.
		/// </summary>
		[Header("Contact")]
		public VrilleShot vrille;

		/// <summary>
		/// If enabled, the Driller does not deal continuous damages, but waits 
		/// for the player to release the fire key before it can do a single pass of 
		/// an extended area of effect; the player will have to wait longer after a 
		/// shot than with the other weapons.
		/// </summary>
		public bool oneShotPerPress;

		/// <summary>
		/// How long the driller remains reloading after a single shot
		/// </summary>
		public float shootingRate;

		/// <summary>
		/// The GameObject holding the Driller effect on the spaceship.
		/// </summary>
		protected GameObject driller;

		/// <summary>
		/// The actual instance of the vrille script
		/// </summary>
		protected VrilleShot vrilleInstance;

		/// <summary>
		/// In charge of enabling/disabling driller damages 
		/// </summary>
		protected Collider2D drillerCollider2d;

		/// <summary>
		/// Deals with driller sprite animation
		/// </summary>
		protected SimpleAnimator vrilleAnimator;

		/// <summary>
		/// Is this weapon "on" (i.e. its animation is not "off")
		/// </summary>
		protected bool on = false;

		/// <summary>
		/// How much playing time is required until the driller 
		/// can attack again.
		/// </summary>
		protected float shootCooldown = 0;

		#endregion

		#region Contact sounds
		/// <summary>
		/// ID of the sound played when the weapon "on" animation is played
		/// </summary>
		[Header("Contact Sounds")]
		public string expandDrillerSound = string.Empty;

		/// <summary>
		/// ID of the sound played when the weapon "off" animation is played
		/// </summary>
		public string shrinkDrillerSound = string.Empty;
		#endregion

		#region Unity
		/// <summary>
		/// Create the driller GameObject
		/// </summary>
		public override void StartWeapon ()
		{
			// Creates the driller on first start only; later starts reuse the same instance and
			// just reactivate it.
			base.StartWeapon ();
			if(driller == null) { CreateVrille(); }
			driller.SetActive(true);
		}

		/// <summary>
		/// Deactivate the driller object if it exists
		/// </summary>
		public override void StopWeapon ()
		{
			if(driller != null) {
				// Deactivated rather than destroyed so the next StartWeapon reuses it and keeps
				// damage upgrades applied to vrilleInstance.
				driller.SetActive(false);	// we keep it...
			}
			base.StopWeapon ();
		}

		public override void OnStartAttack ()
		{
			// The cooldown set by OnAttack gates the next press, so holding or re-pressing during
			// reload does nothing.
			if(CanAttack) {
				on = true;

				// Prepare the driller for attack, but do not damage yet
				SoundsBank.PlayOneShot(expandDrillerSound, transform);
				if(driller == null) { CreateVrille(); }
				vrilleAnimator.Play("load");
				vrilleAnimator.SetDefault("loaded");
				// Damage is turned on only after ColliderTriggerTime, and only if the weapon is
				// still "on", so a release before the delay ends never enables the collider.
				StartCoroutine(Timer.Start(ColliderTriggerTime, () => {
						// after the delay turn damages on
						if(driller != null && drillerCollider2d != null && on) {
							drillerCollider2d.enabled = true;
						}
					}
				));
			}
		}

		/// <summary>
		/// Trigger the weapon
		/// </summary>
		/// <returns></returns>
		public override int OnAttack()
		{
			// Cooldown is shootingRate reduced by the cumulated bonus fraction, e.g. rate 1 with
			// bonus 0.25 gives 0.75 seconds.
			shootCooldown = shootingRate;
			if(UpgradesListScript.HasUpgrade(UpgradeType.ReloadTimeBonus)) {
				shootCooldown -= shootingRate * UpgradesListScript.GetCumulatedValue(UpgradeType.ReloadTimeBonus, false);
			}
			return 1;
		}

		protected void CreateVrille()
		{
			// The instance is parented to this weapon and starts with its collider disabled;
			// damage is enabled only by OnStartAttack.
			driller = (GameObject) GameObject.Instantiate(vrille.gameObject);
			driller.transform.position = this.transform.position;
			driller.transform.parent = this.transform;
			vrilleInstance = driller.GetComponent<VrilleShot>();
			drillerCollider2d = driller.GetComponent<Collider2D>();
			drillerCollider2d.enabled = false;
			vrilleAnimator = driller.GetComponent<SimpleAnimator>();
		}
		public override void OnStopAttack ()
		{
			// Sounds
			SoundsBank.PlayOneShot(shrinkDrillerSound, transform);

			// Retract the driller
			vrilleAnimator.Play("unload");
			ResetVrille();
		}

		/// <summary>
		/// Not-so-DRY method to reset the driller
		/// </summary>
		protected void ResetVrille()
		{
			// Disable shots & collisions
			vrilleInstance.StopAttack();
			vrilleAnimator.SetDefault("default");
			this.on = false;

			// Virtual so subclasses can delay collider shutdown.
			ResetCollider();
		}
		protected virtual void ResetCollider()
		{
			drillerCollider2d.enabled = false;
		}

		/// <summary>
		/// Make sure that the driller stays at the center of the player
		/// </summary>
		public override void Update ()
		{
			base.Update ();
			// Pins the driller to the ship center each frame.
			if(driller != null) { driller.transform.localPosition = Vector3.zero; }
			if(shootCooldown > 0) {
				shootCooldown -= Time.deltaTime;
				// Clamped to zero so CanAttack and CooldownUI see an exact zero.
				if(shootCooldown <= 0) {
					shootCooldown = 0;
				}
			}
		}
		#endregion

		#region Upgrades & addons
		public override void UpgradeDamages (float percent)
		{
			// Upgrades can arrive before the weapon is started, so the driller is created here but
			// left inactive until StartWeapon.
			if(vrilleInstance == null) {
				CreateVrille();
				driller.SetActive(false);
			}
			vrilleInstance.UpgradeDamages(percent);
		}
		public override void UpgradeShootingRate(float percent)
		{
			// No shooting rate
		}
		#endregion

		#region Setter/getters
		/// <summary>
		/// can attack while shootCooldown has passed
		/// </summary>
		public override bool CanAttack { get{ return shootCooldown <= 0;} }

		public override float CooldownUI {
			get {
				// Guards the division when shootingRate is zero; the UI then shows a full bar.
				if(shootingRate == 0) {
					return 1f;
				}
				// Fraction of reload done, e.g. 0.3 left of 1.2 gives 0.75.
				return 1f - (shootCooldown / shootingRate);
			}
		}

		/// <summary>
		/// In one-shot mode the weapon fires on release rather than while held.
		/// </summary>
		public override bool TriggerOnIsPressed { get{return !oneShotPerPress;} }

		protected virtual float ColliderTriggerTime { get { return 0.15f; }}

		#endregion

	}
}
