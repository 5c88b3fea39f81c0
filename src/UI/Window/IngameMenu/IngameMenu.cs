/*
 * Acts as the in-game pause menu. Show pauses the game and Close resumes it. Continue only closes
 * the window. Map raises the exit, loads the current chapter's map, and unloads the level and
 * puzzle. Main menu unloads the puzzle, level and map around showing the menu. Both of those also
 * close the window and stop the bot.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.UI.Window.IngameMenu
{
    public class IngameMenu : ObjectWindow
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public void OnContinueClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnMapClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMap();
            // The map for the current chapter is requested before the level and puzzle unload
            // events are raised; the final false is passed through unchanged to OnLoadMap.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMap(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter(), false);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzle();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();  
        }

        public void OnOptionsClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSettingButtonClick();
        }

        /// <summary>
        /// Unlike OnMapClick, this also unloads the map and raises no exit-to-map event.
        /// </summary>
        public void OnMainMenyClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzle();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenu();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadMap();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
        }

        public override void Show()
        {
            base.Show();
            // Pausing here and resuming in Close keep the pause state tied to this window being
            // open.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(true);
        }

        public override void Close()
        {
            base.Close();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(false);
        }
    }
}
