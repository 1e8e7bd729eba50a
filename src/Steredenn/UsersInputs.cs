/*
 * Stores key bindings per input device: each BindingForDevice maps nine actions to KeyCode values
 * under a device name, and InputBindings keeps a list of them. A new InputBindings starts with the
 * default keyboard profile. GetBinding finds a profile by exact name, and SetBinding replaces the
 * profile with the same name. Both classes serialize by hand, with InputBindings flattening its
 * list into a count plus one indexed entry per binding.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// InputBindings matches names exactly, so a profile's name is its identity within the list.
    /// </summary>
    [Serializable]
    public class BindingForDevice : ISerializable
    {
        public string name;
        public KeyCode shoot;
        public KeyCode pick;
        public KeyCode swap;
        public KeyCode up;
        public KeyCode down;
        public KeyCode left;
        public KeyCode right;
        public KeyCode start;
        public KeyCode back;

        public BindingForDevice()
        {
            
        }
        
        // For deserialization
        protected BindingForDevice(SerializationInfo info, StreamingContext context)
        {
            // Key codes go through GetValue with the enum type, matching AddValue storing each
            // KeyCode as an object.
            this.name = (string)info.GetValue("name", typeof(string));
            this.shoot = (KeyCode)info.GetValue("shoot", typeof(KeyCode));
            this.pick = (KeyCode)info.GetValue("pick", typeof(KeyCode));
            this.swap = (KeyCode)info.GetValue("swap", typeof(KeyCode));
            this.up = (KeyCode)info.GetValue("up", typeof(KeyCode));
            this.down = (KeyCode)info.GetValue("down", typeof(KeyCode));
            this.left = (KeyCode)info.GetValue("left", typeof(KeyCode));
            this.right = (KeyCode)info.GetValue("right", typeof(KeyCode));
            this.start = (KeyCode)info.GetValue("start", typeof(KeyCode));
            this.back = (KeyCode)info.GetValue("back", typeof(KeyCode));
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("name", this.name);
            info.AddValue("shoot", this.shoot);
            info.AddValue("pick", this.pick);
            info.AddValue("swap", this.swap);
            info.AddValue("up", this.up);
            info.AddValue("down", this.down);
            info.AddValue("left", this.left);
            info.AddValue("right", this.right);
            info.AddValue("start", this.start);
            info.AddValue("back", this.back);
        }

        /// <summary>
        /// Tests wether a key is already bound
        /// </summary>
        /// <param name="code">the code to test</param>
        /// <returns>True if the key is already used</returns>
        public bool IsAlreadyBound(KeyCode code)
        {
            // Checks all nine actions. A fresh instance has every key at its default value, so it
            // reports that default as bound.
            if(code == this.shoot ||
                code == this.pick ||
                code == this.swap ||
                code == this.up ||
                code == this.down ||
                code == this.left ||
                code == this.right ||
                code == this.start ||
                code == this.back
                )
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// This class stores input settings for a set of players associated profiles
    /// </summary>
    [Serializable]
    public class InputBindings : ISerializable
    {
        // one mapping per device
        private List<BindingForDevice> bindings;

        #region Constructors and serializers
        public InputBindings()
        {
            this.bindings = new List<BindingForDevice>();
            // Seeding the keyboard profile lets GetBinding("Keyboard") succeed on a new instance.
            this.bindings.Add(DefaultProfile("Keyboard"));
        }

        // For deserialization
        protected InputBindings(SerializationInfo info, StreamingContext context)
        {
            // The count written by GetObjectData sets how many indexed entries are read. Entry i
            // comes from key "bindings[i]", so list order is kept.
            var count = info.GetInt32("bindings.Count");
            this.bindings = new List<BindingForDevice>(count);

            for (int i = 0; i < count; i++)
            {
                var b = (BindingForDevice)info.GetValue("bindings[" + i + "]", typeof(BindingForDevice));
                this.bindings.Add(b);
            }
        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // For example, two bindings write "bindings.Count" = 2, then "bindings[0]" and
            // "bindings[1]".
            info.AddValue("bindings.Count", this.bindings.Count);
            for (int i = 0; i < this.bindings.Count; i++)
            {
                info.AddValue("bindings[" + i + "]", this.bindings[i]);
            }
        }
        #endregion

        /// <summary>
        /// Called when no profile is found. In this case, a new profile is created with default key bindings.
        /// </summary>
        /// <returns>The profile for keyboard</returns>
        public static BindingForDevice DefaultProfile(string device)
        {
            // Only "Keyboard" has defaults: arrows move, X shoots, C swaps, Space picks, P starts
            // and B goes back.
            switch (device)
            {
                case "Keyboard":
                    return new BindingForDevice()
                    {
                        name = "Keyboard",
                        left = KeyCode.LeftArrow,
                        right = KeyCode.RightArrow,
                        up = KeyCode.UpArrow,
                        down = KeyCode.DownArrow,
                        shoot = KeyCode.X,
                        swap = KeyCode.C,
                        pick = KeyCode.Space,
                        start = KeyCode.P,
                        back = KeyCode.B
                    };
            }
            // Any other device name gives null, so callers must handle a missing default.
            return null;
        }

        /// <summary>
        /// Get the binding for the specified device.
        /// </summary>
        /// <param name="device">Device.</param>
        public BindingForDevice GetBinding(string device)
        {
            // A null list is replaced with an empty one so the search and a following SetBinding
            // can use it.
            if (this.bindings == null)
            {
                this.bindings = new List<BindingForDevice>();
            }
            foreach (var b in this.bindings)
            {
                // Linear search by exact, case-sensitive name. The first match wins, and null
                // means no profile exists for that device.
                if (b.name == device)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the binding for a device, replacing the existing one
        /// </summary>
        /// <param name="binding">The binding to set</param>
        public void SetBinding(BindingForDevice binding)
        {
            // remove existing binding if there is one
            var b = this.GetBinding(binding.name);
            // Removing first keeps one binding per name. The new binding is appended, so a
            // replaced profile moves to the end of the list. A null binding fails on binding.name
            // before anything changes.
            if (b != null)
            {
                this.bindings.Remove(b);
            }

            // add updated binding
            this.bindings.Add(binding);
        }
    }
}
