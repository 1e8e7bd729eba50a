/*
 * Sets the contact damages an object deals to what it hits. The player gets damagesToPlayer,
 * halved with the InvincibilityContact upgrade. Everything else, including player-tagged objects
 * on the Bots layer, gets damagesToOthers. disableDamages makes the amount zero.
 */
using UnityEngine;

namespace Fenrirex {
	namespace Steredenn {
		
		public class DamageOnCollisionScript : MonoBehaviour {
			
			public bool disableDamages = false;
			public int damagesToPlayer = 1;
			public int damagesToOthers = 50;
			public string effectToPlay = string.Empty;

            protected virtual void Awake() {
				BaseDamages = damagesToOthers;
			}

			public virtual float GetDamages(GameObject go) {
				if (disableDamages)
					return 0;
				
				if (go.tag == "Player" && go.layer != LayerMask.NameToLayer("Bots")) {
					
					float multiplier = 1f;
					
					if (UpgradesListScript.HasUpgrade(UpgradeType.InvincibilityContact))
						multiplier = 0.5f;
					
					return damagesToPlayer * multiplier;
				}
				else {
					return damagesToOthers;
				}
			}

			public virtual int BaseDamages {get;private set;}
		}
	}
}
