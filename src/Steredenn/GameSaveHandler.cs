namespace Fenrirex.Steredenn
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Steredenn Game Save helper.
    /// </summary>
    public class GameSaveHandler
    {
        #region Events

        /// <summary>
        /// Event raised when saving operation started.
        /// </summary>
        public static event Action OnSaveStarted;

        /// <summary>
        /// Event raised when saving operation is complete.
        /// </summary>
        public static event Action OnSaveComplete;

        /// <summary>
        /// Event raised when loading operation started.
        /// </summary>
        public static event Action OnLoadStarted;

        /// <summary>
        /// Event raised when loading operation is complete.
        /// </summary>
        public static event Action OnLoadComplete;

        #endregion

        #region Public Fields

        /// <summary>
        /// Gets a value indicating whether the save is loaded and ready to be accessed.
        /// </summary>
        /// <value>
        /// True if the save is loaded. False otherwise.
        /// </value>
        public static bool IsReady = false;

        /// <summary>
        /// Gets a value indicating whether an operation (save or load) is running.
        /// </summary>
        public static bool OperationInProgress { get; private set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// All savedata!
        /// </summary>
        private static GameSave save;

        #endregion

        #region Methods

        /// <summary>
        /// Reads current GameSave game, arenas and settings data.
        /// </summary>
        public static void LoadSave()
        {
            // Only one save or load runs at a time; a second request while one is running is
            // dropped with an error, not queued.
            if (OperationInProgress)
            {
                Logger.LogError("SAVE - Can't load as another operation is already in progress", "red");
                return;
            }

            StartOperation(OnLoadStarted, SaveLoadWidget.State.LOADING);

            // We need to wait for user to be logged in before loading.
            if (GameServices.UserService == null || GameServices.UserService.User == null)
            {
                Logger.LogError("SAVE - Don't load save before having an authenticated user!!!", "red");
                EndOperation(null);
                return;
            }

            // Be sure the user is not a guest.
            if (GameServices.UserService.User is AnonymousProfile)
            {
                // Guest profiles get an in-memory save that is never read from or written to
                // storage.
                Logger.Log("SAVE - Disabled because guest profile", "#000080");
                save = new GameSave();
                EndOperation(() =>
                    {
                        IsReady = true;
                        EventEx.Raise(OnLoadComplete);
                    });
                return;
            }

            // Cleared first so that a failed read, or a read returning nothing, falls through to
            // creating a new save below.
            save = null;
            Logger.Log("SAVE - Loading save for user \"" + GameServices.UserService.User.ToString() + "\"...", "#000080");
            GameServices.StorageService.Read(SavegameFilename, (object savegame, bool success) =>
                {
                    Logger.Log("SAVE - Loading complete: " + success, "#000080");
                    // Cleared before SaveGame runs, because SaveGame refuses to start while an
                    // operation is in progress.
                    OperationInProgress = false;

                    if (success)
                    {
                        save = (GameSave)savegame;
                    }

                    if (save == null)
                    {
                        Logger.Log("SAVE - Initialisation", "#000080");
                        save = new GameSave();
                        // A brand-new save is written at once. That call hides the widget and
                        // unblocks input, and EndOperation below does the same again.
                        SaveGame();
                    }

                    EndOperation(() =>
                        {
                            IsReady = true;
                            EventEx.Raise(OnLoadComplete);
                        });
                });
        }

        /// <summary>
        /// Save the current GameSave game, arenas and settings data.
        /// </summary>
        public static void SaveGame()
        {
            if (OperationInProgress)
            {
                Logger.LogError("SAVE - Can't save as another operation is already in progress", "red");
                return;
            }

            // Unlike LoadSave, this dereferences UserService without a null check.
            if (GameServices.UserService.User == null)
            {
                Logger.LogError("SAVE - Don't save before having an authenticated user!!!", "red");
                return;
            }

            StartOperation(OnSaveStarted, SaveLoadWidget.State.SAVING);

            // For guests the save stays in memory only; the complete event still fires so
            // listeners are not left waiting.
            if (GameServices.UserService.User is AnonymousProfile)
            {
                Logger.Log("SAVE - Disabled because guest profile", "#000080");
                EndOperation(OnSaveComplete);
                return;
            }

            Logger.Log("SAVE - Save for user " + GameServices.UserService.User.id + "...", "#000080");
            if (save != null)
            {
                GameServices.StorageService.Write(SavegameFilename, save, (bool success) =>
                {
                    Logger.Log("SAVE - Saving complete: " + success, "#000080");
                    // The flag is reset inside the write callback, so a new operation can start
                    // only after storage reports back.
                    OperationInProgress = false;
                    EndOperation(OnSaveComplete);
                });
            }
            else
            {
                Logger.LogError("SAVE - Save Failed (Nothing to write!)", "red");
                EndOperation(OnSaveComplete);
            }
        }

        /// <summary>
        /// Clears both the save and IsReady, so Save logs an error during play until LoadSave runs
        /// again.
        /// </summary>
        public static void CloseSave()
        {
            Logger.Log("SAVE - Unload savegame", "#000080");

            GameServices.StorageService.CleanUp();
            save = null;
            IsReady = false;
        }

        /// <summary>
        /// Clear all savedata!
        /// </summary>
        public static void Clear()
        {
            Logger.Log("SAVE - Clear!", "#000080");

            // Replaces every result, unlock and setting with defaults and writes that to storage.
            save = new GameSave();
            SaveGame();
        }

        /// <summary>
        /// Called when before starting an operation (save or load)
        /// </summary>
        private static void StartOperation(Action callback, SaveLoadWidget.State state)
        {
            OperationInProgress = true;

            // Disable all user inputs since we don't want to interfer with save/load.
            InControlNGUI.BlockAllInputs = true;

            // Display a widget indicating something happens.
            SaveLoadWidget.Show(state);

            // Raise event
            EventEx.Raise(callback);
        }

        /// <summary>
        /// Called when an operation just finished (save or load)
        /// </summary>
        private static void EndOperation(Action callback)
        {
            OperationInProgress = false;

            // Re-enable all user inputs. 
            InControlNGUI.BlockAllInputs = false;

            // Hide the widget
            SaveLoadWidget.Hide();

            // Raise event
            EventEx.Raise(callback);
        }

        #endregion

        #region Public Properties

        private static string SavegameFilename
        {
            get { return "steredennou.sav"; }
        }

        /// <summary>
        /// Gets a value indicating whether a save was loaded and is now ready to be accessed.
        /// </summary>
        /// <value>
        /// True if a save was loaded. False otherwise.
        /// </value>
        public static bool IsLoaded
        {
            // Can be true while IsReady is false, for example between a read completing and
            // EndOperation running.
            get { return (save != null); }
        }

        /// <summary>
        /// Gets the game save.
        /// </summary>
        /// <value>
        /// GameSave instance.
        /// </value>
        public static GameSave Save
        {
            get
            {
                if (save == null)
                {
                    // During play a missing save is logged and null is returned, so callers such
                    // as Settings will throw.
                    if (Application.isPlaying)
                    {
                        Logger.LogError("SAVE - Savegame not loaded!!!", "red");
                    }
                    else
                    {
                        // Access to save in the editor (e.g unit test) when not actually using the game.
                        return new GameSave();
                    }
                }
                return save;
            }
        }

        /// <summary>
        /// Gets the settings of current save. Init to default if null.
        /// </summary>
        /// <value>
        /// The GameSettings instance.
        /// </value>
        public static GameSettings Settings
        {
            get
            {
                if (Save.settings == null)
                {
                    Save.settings = new GameSettings();
                    Logger.Log("SAVE - Initializaing default settings", "#000080");
                }
                return Save.settings;
            }
        }

        /// <summary>
        /// Gets the inputs bindings of current save. Init to default if null.
        /// </summary>
        /// <value>
        /// The InputBindings instance.
        /// </value>
        public static InputBindings Bindings
        {
            get
            {
                if (Save.bindings == null)
                {
                    Save.bindings = new InputBindings();
                    Logger.Log("SAVE - Initializaing default bindings", "#000080");
                }
                return Save.bindings;
            }
        }

        #endregion
    }
}
