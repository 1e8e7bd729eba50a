/*
 * Runs a debug menu where a tester picks a first and optional second start weapon, a level number
 * and an enemy prefab from bosses, then launches the menu, the game, the tester scene or a
 * one-wave challenge against that enemy. Start builds the weapon list and sets the first
 * selection, so it must run before any button handler, since they all index weapons or bosses.
 * Each Next/Previous handler moves one index, either wrapping or clamping it, and then refreshes
 * its label through the matching Update method. PlayMenu, PlayNormal and PlayTester apply the
 * reset and cheat toggles through LaunchSceneApplyStuff before changing scene. PlayBoss instead
 * builds a Challenge and hands it to Challenge.LaunchChallenge.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class DebugMenuScript : MonoBehaviour
	{
		[Header ("Global")] 
		public UIToggle cinemaModeToggle;
		public UIToggle resetSaveToggle;
		public UIToggle resetSettingsToggle;

		[Header ("Player")] 
		public UIToggle godModeToggle;
		public UILabel weapon1Label;
		public UILabel weapon2Label;
		
		[Header ("Arena")]
		public UILabel currentEnemyLabel;
		public UILabel typeLabel;
		
		[Header ("Game")]
		public UILabel level;
		
		/// <summary>
		/// Must hold at least one prefab, because Start takes its first element and the boss
		/// cycling indexes into it.
		/// </summary>
		public List<GameObject> bosses;

		/// <summary>
		/// Added in Start. Every scene change made through LaunchSceneApplyStuff goes through it.
		/// </summary>
		private MenuChangeSceneScript sceneChanger;

		/// <summary>
		/// Filled from WeaponBank in Start. currentWeapon1 and currentWeapon2 are indexes into this
		/// list.
		/// </summary>
		private List<WeaponScript> weapons;
		private GameObject currentEnemy;
		private int currentLevel;
		private int currentWeapon1;
		/// <summary>
		/// Ranges from -1 to weapons.Count - 1, where -1 means no second weapon.
		/// </summary>
		private int currentWeapon2;

		/// <summary>
		/// Set by UpdateArena from the selected prefab's component and read by PlayBoss to choose
		/// the spawn x.
		/// </summary>
		private bool isBoss;

		private void Start ()
		{
			// Added at runtime, so the menu object needs no MenuChangeSceneScript of its own.
			sceneChanger = this.gameObject.AddComponent<MenuChangeSceneScript>();

			weapons = WeaponBank.GetWeapons ();
			
			// prefer SMG
			foreach (var weapon in weapons) {
				// If no weapon is named "SMG", currentWeapon1 keeps its default of 0, the first
				// weapon in the list.
				if (weapon.name == "SMG") {
					currentWeapon1 = weapons.IndexOf (weapon);
					break;
				}
			}
			
			currentWeapon2 = -1;
			// First throws if bosses is empty.
			currentEnemy = bosses.First ();
			currentLevel = 1;
			
			cinemaModeToggle.value = GameSettings.CinemaMode;

			// The labels are refreshed only after every index has been set, because each Update
			// method reads them.
			UpdateArena ();
			UpdateWeapons ();
			UpdateLevel ();
			
			// Frees the mouse for the menu. LaunchSceneApplyStuff hides and locks it again on the
			// way out.
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}

		private void Update() {
			var device = InControl.InputManager.ActiveDevice;
			
			// Holding any of the four face actions, or pressing the menu button, leaves for the
			// main menu.
			if(device.Action1.IsPressed || device.Action2.IsPressed || device.Action3.IsPressed || device.Action4.IsPressed || device.MenuWasPressed) {
				
				PlayMenu();
			}
		}

		public void PlayMenu ()
		{
			LaunchSceneApplyStuff("Menu");
		}

		public void PlayNormal ()
		{
			// The parameters live on a fresh GameObject marked DontDestroyOnLoad, so the component
			// outlives the scene change into "Game".
			var gameObject = new GameObject("Debug params");
			
			var parameters = gameObject.AddComponent<LevelGeneratorParameters>();
			parameters.weapon1 = weapons[currentWeapon1].weapon;
			// Defaults to None and is replaced only when a second weapon is selected, that is,
			// when the index is 0 or more.
			parameters.weapon2 = WeaponEnum.None;
			
			if(currentWeapon2 >= 0)
			{
				parameters.weapon2 = weapons[currentWeapon2].weapon;
			}
			
			parameters.level = currentLevel;
			
			GameObject.DontDestroyOnLoad(gameObject);
			
			LaunchSceneApplyStuff("Game");
		}
		
		public void PlayTester ()
		{
			LaunchSceneApplyStuff("Tester");
		}

		public void PlayBoss ()
		{
			Challenge challenge = new Challenge ();
			challenge.title = "Debug mode";
			challenge.type = ChallengeType.Debug;
			// The enemy prefab's name travels in the instructions text.
			challenge.instructions = this.currentEnemy.name;
			challenge.sceneAfterSuccess = "Debug";
			challenge.startWeapon1 = this.weapons[currentWeapon1].weapon;
			challenge.startWeapon2 = WeaponEnum.None;
			// The player starts at x = -4, facing the enemy, which is placed at x = 3 or 5 below.
			challenge.startPosition = new Vector3(-4, 0);
			challenge.disableSave = true;

			if(currentWeapon2 >= 0)
			{
				challenge.startWeapon2 = this.weapons[currentWeapon2].weapon;
			}

			challenge.waves = new WaveFormat[]{
				new WaveFormat{
					waveFromUnity=new Wave{
						name="Boss test",
						waveType=WaveType.Boss,
						elements=new WaveElement[]{new WaveElement{
							// Bosses spawn at x = 3 and other enemies at x = 5.
							prefab=currentEnemy,
							position=new Vector3(isBoss ? 3 : 5, 0)
						}}
					}
				},
			};
			
			Challenge.LaunchChallenge(challenge);
		}
		
		private void LaunchSceneApplyStuff(string scene)
		{
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;

			// Clearing the save runs before the settings reset, so when both toggles are on, the
			// fresh GameSettings is written into the cleared save.
			if (resetSaveToggle.value) {
				GameSaveHandler.Clear ();
			}

			if (resetSettingsToggle.value) {
				GameSaveHandler.Save.settings = new GameSettings ();
				GameSaveHandler.SaveGame ();
			}

			// Only a ticked toggle writes the flag, so a toggle left off keeps whatever value
			// GameSettings already held.
			if (cinemaModeToggle.value) {
				GameSettings.CinemaMode = cinemaModeToggle.value;
			}
			
			if(godModeToggle.value) {
				GameSettings.GodMode = godModeToggle.value;
			}

			sceneChanger.ChangeScene (scene);
		}

		public void PreviousBoss ()
		{
			// Wraps backward. With 3 bosses and the current one at index 0, the index becomes -1
			// and is reset to 2.
			var index = this.bosses.IndexOf (currentEnemy);
			index--;
			
			if (index < 0)
			{
				index = this.bosses.Count - 1;
			}
			
			this.currentEnemy = this.bosses[index];
			
			this.UpdateArena();
		}

		public void NextBoss ()
		{
			// Wraps forward. With 3 bosses, index 2 becomes 3 and is reset to 0.
			int index = this.bosses.IndexOf (currentEnemy);
			index++;
			
			if (index >= this.bosses.Count)
			{
				index = 0;
			}
			
			this.currentEnemy = this.bosses[index];
			
			this.UpdateArena();
		}

		private void UpdateArena ()
		{
			// Shows the prefab name without its "Pirates_" prefix.
			this.currentEnemyLabel.text = this.currentEnemy.name.Replace("Pirates_", string.Empty);
			
			var genericComponent = this.currentEnemy.GetComponent<GenericEnemyScript>();
			
			// A prefab without GenericEnemyScript leaves typeLabel and isBoss as they were for the
			// previous selection.
			if(genericComponent != null)
			{
				if(genericComponent is BossScript)
				{
					var bossComponent = genericComponent as BossScript;
					// For example, a markNumber of 2 shows "Boss (MK2)".
					this.typeLabel.text = "Boss (MK" + bossComponent.markNumber + ")";
					this.isBoss = true;
				}
				else
				{
					this.typeLabel.text = "Enemy";
					this.isBoss = false;
				}
				
			}
		}

		public void NextWeapon1 ()
		{
			// Wraps around the list: from the last index it goes back to 0.
			currentWeapon1++;
			
			if (currentWeapon1 >= weapons.Count)
			{
				currentWeapon1 = 0;
			}
			
			this.UpdateWeapons();
		}
		
		public void PreviousWeapon1 ()
		{
			currentWeapon1--;
			
			if (currentWeapon1 < 0)
			{
				currentWeapon1 = weapons.Count - 1;
			}
			
			this.UpdateWeapons();
		}
		
		public void NextWeapon2 ()
		{
			// Cycles through -1 (none) as well. With 4 weapons the sequence is 2, 3, -1, 0.
			currentWeapon2++;
			
			if (currentWeapon2 >= weapons.Count)
			{
				currentWeapon2 = -1;
			}
			
			this.UpdateWeapons();
		}

		public void PreviousWeapon2 ()
		{
			currentWeapon2--;
			
			// From -1 it wraps to the last weapon, so "none" sits between the last and the first
			// weapon.
			if (currentWeapon2 < -1)
			{
				currentWeapon2 = weapons.Count - 1;
			}
			
			this.UpdateWeapons();
		}

		private void UpdateWeapons ()
		{
			this.weapon1Label.text = weapons[currentWeapon1].displayName;

			if(currentWeapon2 >= 0)
			{
				this.weapon2Label.text = weapons[currentWeapon2].displayName;
			}
			else
			{
				// Label shown while currentWeapon2 is -1.
				this.weapon2Label.text = "- aucune -";
			}
		}

		public void NextGame ()
		{
			// Has no upper bound.
			currentLevel++;

			this.UpdateLevel();
		}
		
		public void PreviousGame ()
		{
			currentLevel--;

			// Clamps at 1 instead of wrapping, so level numbers start at 1.
			if (currentLevel < 1)
			{
				currentLevel = 1;
			}

			this.UpdateLevel();
		}
		
		private void UpdateLevel ()
		{
			this.level.text = currentLevel.ToString();
		}
	}
}
