/*
 * Unity component that builds and keeps the data layer. Initialize subscribes to the star-menu
 * event and keeps its GameObject across scene loads. It then creates the profile, game-state, file
 * and level-data objects, whose properties stay null until it runs.
 */
using UnityEngine;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Model.Profile;
using Assets.Scripts.System.DataBase.Tools;
using Assets.Scripts.System.DataBase.Models.Level;

namespace Assets.Scripts.System.DataBase
{
	public class DataBaseHolder : MonoBehaviour
	{
		private IGameState m_gameState;
		private ProfilesContainer m_profilesContainer;
		private LevelDataController m_levelDataController;
		private FileManager m_fileManager;

		public DataBaseHolder() { }

		public IGameState GameState { get { return m_gameState; } }
		public ProfilesContainer Profiles { get { return m_profilesContainer; } }
		public LevelDataController LevelDataController { get { return m_levelDataController; } }
		public FileManager FileManager { get { return m_fileManager; } }

		public void Initialize()
		{
			// Because this subscribes with +=, a second Initialize call would relay each star-menu
			// event twice and replace every held object.
			Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarMenuEvent += OnShowStarMenu;
			DontDestroyOnLoad(gameObject);
			m_profilesContainer = new ProfilesContainer();
			m_gameState = new GameState();
			m_fileManager = new FileManager();
			m_levelDataController = new LevelDataController();
			m_levelDataController.Initialize();
		}

		private void OnShowStarMenu()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarMenuWindow();
		}
	}
}
