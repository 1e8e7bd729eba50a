/*
 * Tracks which input device controls player 1 and hands that device to the scene's PlayerScript.
 * The chosen device lives in a static data object that outlives any one manager, and Awake
 * restores it by matching the remembered device name against the connected devices. The device
 * changes whenever InControl reports a new active device. It also changes after
 * AssignNextInputToPlayer arms a capture, on the next qualifying press seen in Update, which then
 * fires the waiting callback once. LockUpdate freezes both paths.
 */
using UnityEngine;
using InControl;
using System;

namespace Fenrirex.Steredenn
{
	public class PlayerManagerScript : MonoBehaviour
	{
		//	Attributes --------------------------- PUBLIC / EDITOR
		
		public static bool LockUpdate;
		
		
		
		//	Attributes --------------------------- PRIVATE / HIDDEN
		
		private static PlayerManagerScript instance;
		
		/// <summary>
		/// Static, so the chosen device name survives when this component is destroyed and a new
		/// one wakes.
		/// </summary>
		private static PlayerManagerData data;
		private PlayerScript player1;
		/// <summary>
		/// Set once LookForPlayers has run, even if it found no player; after that, GetPlayer1
		/// stops searching on its own.
		/// </summary>
		private bool playerFound;
		
		/*
		 * 	Flags used to manage custom input detection
		 */
		private bool readInputForPlayer, action1Only;
		private Action<InputDevice> playerDeviceAssignedCallback;
		
		
		
		//	Accessors ---------------------------------
		
		public static bool PlayersAreDead
		{
			// Also true while no manager instance exists, since Player1 is then null.
			get{ return (Player1 == null); }
		}
		
		public static PlayerScript NearestPlayer{
			get{
				return instance != null ? instance.GetPlayer1() : null;
			}
		}
		
		public static PlayerScript Player1{
			get{
				return instance != null ? instance.GetPlayer1() : null;
			}
		}


		public static InputDevice Player1Device
		{
			get{	return data != null ? data.player1Device : null;	}
		}

		//------------------------------------------
		

		private void Awake()
		{
			instance = this;
			
			if(data == null){
				data = new PlayerManagerData();
			}
			
			// Cleared before the name match so that a device which is no longer connected is not
			// kept.
			data.player1Device = null;
			
			InputManager.OnActiveDeviceChanged += OnActiveDeviceChanged;
			
			LookForDevices();
			
			playerFound = false;
			LookForPlayers();
		}
		
		
		private void OnActiveDeviceChanged( InputDevice d )
		{
			if(!LockUpdate)
			{
				AssignPlayer1Device(d);
			}
		}
		
		void OnDestroy()
		{
			instance = null;
			InputManager.OnActiveDeviceChanged -= OnActiveDeviceChanged;
		}
		
		
		//	Device management ------------------------
		
		public void LookForDevices()
		{
			// Assign previous devices
			foreach(InputDevice d in InputManager.Devices)
			{
				if( !string.IsNullOrEmpty(data.player1deviceName) && d.Name.Equals(data.player1deviceName) ){
					data.player1Device = d;
				}
			}
		}
		
		void Update()
		{
			if(!LockUpdate)
			{
				if(readInputForPlayer)
				{
					InputDevice activeDevice = InputManager.ActiveDevice;
					
					// With action1Only set, only Action1 counts; otherwise any action button, the
					// menu button or any key press does.
					if( (action1Only == false && AnyWasPressed(activeDevice)) || (action1Only && activeDevice.Action1.WasPressed) )
					{
						AssignPlayer1Device(activeDevice);
						readInputForPlayer = false;
						
						EventEx.Raise( playerDeviceAssignedCallback, data.player1Device );
						// Cleared so the callback fires once per capture request.
						playerDeviceAssignedCallback = null;
					}
				}
			}
		}
		
		
		private void AssignPlayer1Device( InputDevice device )
		{
			Debug.Log( "INPUT - Player 1 = " + device.Name );
			
			data.player1deviceId = 0;
			data.player1deviceName = device.Name;
			data.player1Device = device;
			
			if(player1 != null){
				player1.InputDevice = data.player1Device;
			}
		}

		private bool AnyWasPressed( InputDevice device )
		{
			return ( device.Action1.WasPressed || device.Action2.WasPressed || device.Action3.WasPressed || device.Action4.WasPressed || device.MenuWasPressed || Input.anyKeyDown );
		}

		
		
		//	Players management ------------------------
		
		public void LookForPlayers()
		{
			if(player1 == null){
				player1 = UnityEngine.Object.FindObjectOfType<PlayerScript>();
			}
			
			if(player1 != null){
				player1.InputDevice = data.player1Device;
			}

			playerFound = true;
		}
		
		
		public PlayerScript GetPlayer1()
		{
			if(!playerFound)
			{
				LookForPlayers();
			}
			
			return player1;
		}
		
		
		//	Static data - singleton instance
		
		class PlayerManagerData
		{
			public string player1deviceName;
			
			
			public int player1deviceId;
			
			
			public InputDevice player1Device;
		}


		public static void AssignNextInputToPlayer( int index, bool reset, bool action1Only, Action<InputDevice> playerDeviceAssignedCallback )
		{
			if(instance != null)
			{
				instance.readInputForPlayer = true;
				instance.action1Only = action1Only;
				instance.playerDeviceAssignedCallback = playerDeviceAssignedCallback;
				
				// Only player 1 with reset wipes the saved device; the capture stays armed either
				// way.
				if(index == 1 && reset)
				{
					Clean();
				}
			}
			
		}
		
		public static void Clean()
		{
			data.player1deviceId = -1;
			
			data.player1deviceName = string.Empty;
			
			data.player1Device = null;
		}
	}

}
