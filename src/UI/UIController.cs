/*
 * Keeps the game's menu screens and popups in one persistent controller that creates each prefab
 * on first use and then reuses it. Panels (full screens) are created under m_panel and kept in
 * m_poolPanel. Showing a panel first closes every pooled panel, so pooled panels replace one
 * another. Windows (popups) go under m_window and into m_poolWindow, and m_window is switched on
 * or off from that pool's count. Initialize must run first: it subscribes to the application event
 * holder, whose events drive most Show and Close methods, and then brings up the splash screen.
 */
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Panel;
using Assets.Scripts.UI.Panel.Credits;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Panel.LoadingScreen;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Panel.MirrorsHallWhitch;
using Assets.Scripts.UI.Panel.ScreenHistory;
using Assets.Scripts.UI.Panel.SplashScreen;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window;
using Assets.Scripts.UI.Window.BotDifficulty;
using Assets.Scripts.UI.Window.BuyWindow;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Difficulty;
using Assets.Scripts.UI.Window.GameModeSelect;
using Assets.Scripts.UI.Window.IngameMenu;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.ListPlayers;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.Options;
using Assets.Scripts.UI.Window.PuzzleWindow;
using Assets.Scripts.UI.Window.YesNoDialog;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Each cached reference below holds the single instance made from its prefab. The Show methods
    /// test it for null, so a prefab is instantiated again only if Unity has destroyed the earlier
    /// object.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Parent for full-screen panels and also for the unpooled Tips and MatchThreeMessageFrame
        /// overlays; its own active state is never changed in this class.
        /// </summary>
        [SerializeField] private GameObject          m_panel;
        /// <summary>
        /// Parent for popup windows. SetActive on this object shows or hides every window at once,
        /// and is driven by whether m_poolWindow is empty.
        /// </summary>
        [SerializeField] private GameObject          m_window;
        [Header("Panels")]
        [SerializeField] private GameObject m_splashScreenPrefab;
        [SerializeField] private GameObject m_mainMenuPrefab;
        [SerializeField] private GameObject m_creditsPrefab;
        [SerializeField] private GameObject m_ingamePanelPrefab;
        [SerializeField] private GameObject m_historyScrenPrefab;
        /// <summary>
        /// Used instead of m_ingamePanelPrefab when ApplicationContainer.IsMobile is false; the
        /// choice is made once, when the HUD is first created.
        /// </summary>
        [SerializeField] private GameObject m_ingamePanelStandelonObject;
        [SerializeField] private GameObject m_paywallPrefab;
        [SerializeField] private GameObject m_mirrorRoomObject;
        [SerializeField] private GameObject m_loadingScreenObject;
        [Header("Windows")]
        [SerializeField] private GameObject m_optionsPrefab;
        [SerializeField] private GameObject m_botDifficultyPrefab;
        [SerializeField] private GameObject m_difficultyselectPrefab;
        [SerializeField] private GameObject m_yesNoDialogPrefab;
        [SerializeField] private GameObject m_messageWindowPrefab;
        [SerializeField] private GameObject m_listProfilsPrefab;
        [SerializeField] private GameObject m_ingameMenuPrefab;
        [SerializeField] private GameObject m_createProfilePrefab;
        [SerializeField] private GameObject m_levelComplitObj;
        [SerializeField] private GameObject m_levelBeginObj;
        [SerializeField] private GameObject m_matchThreeMessageFramePrefab;
        [SerializeField] private GameObject m_buyWindowObject;
        [SerializeField] private GameObject m_starMenuWindowPrefab;
        [SerializeField] private GameObject m_puzzleWindowPrefab;
        [SerializeField] private GameObject m_avatarChoicePrefab;


        [Header("Tips")] 
        [SerializeField] private GameObject           m_tipsGameobject;
        
        [Header("Avatars")]
        [SerializeField] private List<Sprite> m_avatarsPlayaer;
        [SerializeField] private List<Sprite> m_avatarsPlayaerSmall;
        [SerializeField] private List<Sprite> m_avatarsBots;

        //panels
        private SplashScreen     m_splashScreen;
        private MainMenu         m_mainMenu;
        private Credits m_credits;
        private IngamePanel m_ingamePanel;
        private ScreenHistory m_historyScren;
        
        //windows
        private Options                  m_options;
        private BotDifficulty            m_botDifficulty;
        private GameModeSelect           m_gamemodeselect;
        private Difficulty               m_difficultyselect;
        private YesNoDialog              m_yesNoDialog;
        private MessageWindow            m_messageWindow;
        private ListPlayers              m_listProfils;
        private IngameMenu               m_ingameMenu;
        private MirrorsHallWhitch        m_mirrorRoom;
        private CreateProfile            m_createProfile;
        private LevelComplete            m_levelComplete;
        /// <summary>
        /// Copied from IngamePanel.TopOffset only when the HUD is added to the panel pool, so it
        /// stays 0 until the HUD has been shown once.
        /// </summary>
        private float                    m_offsetTop;
        private LevelBegin               m_levelBegin;
        private LoadingScreen            m_loadingScren;
        private Tips                     m_tips;
        private MatchThreeMessageFrame   m_matchThreeMessage;
        private BuyWindow                m_buyWindow;
        private StarMenuWindow           m_starMenuWindow;
        private PuzzleWindow             m_puzzleWindow;
        private AvatarChoice             m_avatarChoice;


        public float TopOfset
        {
            get { return m_offsetTop; }
        }

        /// <summary>
        /// Anything parented under this transform is hidden and shown together with m_window's
        /// active state.
        /// </summary>
        public Transform WindowsTransform
        {
            get { return m_window.transform; }
        }

        public Vector3 PlayerPortraitPosition
        {
            // Returns Vector3.zero until the HUD has been created. After that it reads the HUD
            // even while the HUD is closed or out of the pool, because m_ingamePanel is never
            // cleared in this class.
            get
            {
                if (m_ingamePanel != null)
                {
                    return m_ingamePanel.PlayerPortraitPosition;
                }

                return Vector3.zero;
            }
        }

        public Vector3 BotPortraitPosition
        {
            get
            {
                if (m_ingamePanel != null)
                {
                    return m_ingamePanel.BotPortraitPosition;
                }

                return Vector3.zero;
            }
        }

        public Vector3 HintButtonPosition
        {
            get
            {
                if (m_ingamePanel != null)
                {
                    return m_ingamePanel.HintPosition;
                }

                return Vector3.zero;
            }
        }

        public Vector3 SkipButtonPosition
        {
            get
            {
                if (m_ingamePanel != null)
                {
                    return m_ingamePanel.SkipButtonPosition;
                }

                return Vector3.zero;
            }
        }

        public Vector3 MatchCounterPosition
        {
            get
            {
                if (m_ingamePanel != null)
                {
                    return m_ingamePanel.MatchCounterPosition;
                }

                return Vector3.zero;
            }
        }

        public List<KeyValuePair<Sprite, Transform>> SiluetsInCard
        {
            // Unlike the position getters, this returns null rather than an empty list when no HUD
            // exists, so callers have to check for null.
            get
            {
                if (m_ingamePanel != null)
                {
                   return m_ingamePanel.Siluets;
                }

                return null;
            }
        }

        public Vector3 RainbowBallPosition
        {
            get
            {
                if (m_ingamePanel != null)
                {
                    return m_ingamePanel.RainbowBallPosition;
                }

                return Vector3.zero;
            }
        }

        public List<Sprite> PlayerAvatars
        {
            get { return m_avatarsPlayaer; }
        }

        public List<Sprite> PlayerAvatarsSmall
        {
            get { return m_avatarsPlayaerSmall; }
        }

        public List<Sprite> BotAvatars
        {
            get { return m_avatarsBots; }
        }

        public LoadingScreen Loadingscreen
        {
            get { return m_loadingScren; }
        }

       /// <summary>
       /// Panels in the order they were pooled; ClosePanel falls back to the last entry. Entries
       /// stay after CloseAllPanel and leave only through ClosePanel.
       /// </summary>
       private List <IPanel>   m_poolPanel     = new List<IPanel>();
        /// <summary>
        /// Windows counted as open; its count decides whether m_window is active. Entries leave
        /// only through CloseWindow and CloswAllWindow.
        /// </summary>
        private List <IWindow> m_poolWindow    = new List<IWindow>();

        public void Initialize()
        {
            // Keeps this object, and every panel and window parented beneath it, alive across
            // scene loads, so cached references and both pools survive a scene change.
            DontDestroyOnLoad(gameObject);
            // Subscribing before InitStartPanel means OnSplashScreenCompleteEvent is already
            // routed to ShowMainMenu by the time the splash screen is shown.
            InitEvents();
            InitStartPanel();
        }

        public void ShowYesNoDialog(string message, global::System.Action yes, global::System.Action no)
        {
            if (m_yesNoDialog == null)
            {
               // Created once, on first use, and then reused; later calls only re-initialize it
               // with new text and callbacks.
               m_yesNoDialog = Instantiate(m_yesNoDialogPrefab, m_window.transform).GetComponent<YesNoDialog>();
            }

            // The Contains guard stops a window from being pooled twice when it is shown again
            // while still open. A duplicate would survive one CloseWindow, because List.Remove
            // drops only the first match, and would keep m_window active.
            if (!m_poolWindow.Contains(m_yesNoDialog))
            {
                m_poolWindow.Add(m_yesNoDialog);
            }
            // This does not activate m_window. If the root is inactive, the dialog stays hidden
            // until ChangeStateWindows runs through OnChangeStateWindowEvent.
            m_yesNoDialog.Initialize(message, yes, no);
            m_yesNoDialog.Show();
        }

        public void ShowMessageDialog(string message, global::System.Action onFinish)
        {
            if (m_messageWindow == null)
            {
                m_messageWindow = Instantiate(m_messageWindowPrefab, m_window.transform).GetComponent<MessageWindow>();
            }
            if (!m_poolWindow.Contains(m_messageWindow))
            {
                m_poolWindow.Add(m_messageWindow);
            }
            m_messageWindow.Initialize(message, onFinish);
            m_messageWindow.Show();
        }
        
        /// <summary>
        /// Tips sits under the panel root but outside m_poolPanel, so CloseAllPanel and panel
        /// switches leave it alone. It is only initialized here, with no separate Show call.
        /// </summary>
        public void ShowTips(string message, global::System.Action onFinish)
        {
            if (m_tips == null)
            {
                m_tips = Instantiate(m_tipsGameobject, m_panel.transform).GetComponent<Tips>();
            }
            m_tips.Initialize(message, onFinish);
        }

        /// <summary>
        /// Follows the same unpooled pattern as ShowTips; lifeTime is passed straight to
        /// MatchThreeMessageFrame.Initialize together with the message and callback.
        /// </summary>
        public void ShowMatchThreeLevelComplete(string message, global::System.Action onFinish, float lifeTime)
        {
            if (m_matchThreeMessage == null)
            {
                m_matchThreeMessage = Instantiate(m_matchThreeMessageFramePrefab, m_panel.transform).GetComponent<MatchThreeMessageFrame>();
            }
            m_matchThreeMessage.Initialize(message, onFinish, lifeTime);
        }

        private void CloseAllWindow()
        {
            foreach (IWindow window in m_poolWindow)
            {
                window.Close();
            }
        }

        /// <summary>
        /// On a fresh controller both pools are empty, so the splash screen is shown and the window
        /// root is hidden. If panels are already pooled, the panels are left untouched.
        /// </summary>
        private void InitStartPanel()
        {
            if (m_poolPanel.Count == 0)
            {
                ShowSplashScreen();
            }

            if (m_poolWindow.Count == 0)
            {
                // Hides the root, so windows created later under it stay invisible until something
                // activates m_window.
                m_window.SetActive(false);
            }
        }

        /// <summary>
        /// Panel pattern: close every pooled panel, create the prefab on first use, and pool and
        /// Initialize it only when it is not already pooled, then Show. A panel that ClosePanel
        /// removed from the pool is initialized again the next time it appears.
        /// </summary>
        private void ShowMainMenu()
        {
            CloseAllPanel();
            if (m_mainMenu == null)
            {
                m_mainMenu = Instantiate(m_mainMenuPrefab, m_panel.transform).GetComponent<MainMenu>();
            }
            if (!m_poolPanel.Contains(m_mainMenu))
            {
                m_poolPanel.Add(m_mainMenu);
                m_mainMenu.Initialize();
            }
            m_mainMenu.Show();
        }

        /// <summary>
        /// When called from InitStartPanel the pool is empty, so CloseAllPanel closes nothing and
        /// the splash becomes the first pool entry.
        /// </summary>
        private void ShowSplashScreen()
        {
            CloseAllPanel();
            if (m_splashScreen == null)
            {
                m_splashScreen = Instantiate(m_splashScreenPrefab, m_panel.transform).GetComponent<SplashScreen>();
            }

            if (!m_poolPanel.Contains(m_splashScreen))
            {
                m_poolPanel.Add(m_splashScreen);
                m_splashScreen.Initialize();
            }

            m_splashScreen.Show();
        }

        private void InitEvents()
        {
            // Handlers are added with += and never removed here, so running InitEvents a second
            // time would make each event call its handler twice.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeStateWindowEvent += ChangeStateWindows;
            // Several events share a handler. Play click and exit-to-map both open the HUD, first
            // play click and game-mode OK both open the difficulty window, and show-main-menu and
            // splash-complete both open the main menu.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickEvent += ShowIngamePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMapEvent += ShowIngamePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickEventFirst += ShowDifficultyWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCreditsButtonClickEvent += ShowCredits;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnProfileButtonClickEvent += ShowProfiles;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSettingButtonClickEvent += ShowOptions;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCreateProfileWindowEvent += ShowCreateProfile;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanelEvent += ClosePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowCloseEvent += CloseWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitButtonClickEvent += OnExit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelCompleteEvent += ShowLevelComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMenuButtonClickEvent += ShowIngameMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenuEvent += ShowMainMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSplashScreenCompleteEvent += ShowMainMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHistoryScrenEvent += ShowScreenHistory;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBeginEvent += ShowLevelBegin;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreenEvent += ShowLoadingScreen;
            // This event is handled by CloswAllWindow, which closes every window, also clears the
            // window pool and hides the root.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseAllWindowsEvent += CloswAllWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowBuyWindowEvent += ShowWindowBuy;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarMenuWindowEvent += ShowStarMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowPuzzleWindowEvent += ShowPuzzleWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnOKGameModeSelected += ShowDifficultyWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowChoiceAvatarWindowEvent += ShowAvatarChoiceWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLOadMirrorRoomEvent += ShowMirrorHall;
        }

        private void ShowIngamePanel()
        {
            CloseAllPanel();
            if (m_ingamePanel == null)
            {
                // The HUD prefab is chosen only on first creation, so the platform check is not
                // repeated once m_ingamePanel exists.
                if (Singleton<ApplicationContainer>.Instance.IsMobile)
                {
                    m_ingamePanel = Instantiate(m_ingamePanelPrefab, m_panel.transform).GetComponent<IngamePanel>();
                }
                else
                {
                    m_ingamePanel =
                        Instantiate(m_ingamePanelStandelonObject, m_panel.transform).GetComponent<IngamePanel>();
                }
            }

            if (!m_poolPanel.Contains(m_ingamePanel))
            {
                m_poolPanel.Add(m_ingamePanel);
                m_ingamePanel.Initialize();
                // Read right after Initialize and refreshed only when the HUD re-enters the pool,
                // not on every Show.
                m_offsetTop = m_ingamePanel.TopOffset;
            }
            m_ingamePanel.Show();
        }

        /// <summary>
        /// Also closes the HUD directly. CloseAllPanel only reaches pooled panels, and the HUD may
        /// have been removed from the pool while still visible. It answers OnLOadMirrorRoomEvent.
        /// </summary>
        private void ShowMirrorHall()
        {
            CloseAllPanel();
            if (m_ingamePanel != null)
            {
                m_ingamePanel.Close();
            }
            if (m_mirrorRoom == null)
            {
                m_mirrorRoom = Instantiate(m_mirrorRoomObject, m_panel.transform).GetComponent<MirrorsHallWhitch>();
            }
            if (!m_poolPanel.Contains(m_mirrorRoom))
            {
                m_poolPanel.Add(m_mirrorRoom);
            }
            // Unlike the other panels, the mirror hall is initialized on every show, not only when
            // it is first pooled.
            m_mirrorRoom.Initialize();
            m_mirrorRoom.Show();
        }

        private void ShowCredits()
        {
            CloseAllPanel();
            if (m_credits == null)
            {
                m_credits = Instantiate(m_creditsPrefab, m_panel.transform).GetComponent<Credits>();
            }
            if (!m_poolPanel.Contains(m_credits))
            {
                m_poolPanel.Add(m_credits);
                m_credits.Initialize();
            }
            m_credits.Show();
        }

        private void ShowScreenHistory(int chapter)
        {
            CloseAllPanel();
            if (m_historyScren == null)
            {
                m_historyScren = Instantiate(m_historyScrenPrefab, m_panel.transform).GetComponent<ScreenHistory>();
            }
            if (!m_poolPanel.Contains(m_historyScren))
            {
                m_poolPanel.Add(m_historyScren);
                m_historyScren.Initialize();
            }
            // The chapter is applied before Show on every call, even when the panel was already
            // pooled and initialized earlier.
            m_historyScren.SetChapter(chapter);
            m_historyScren.Show();
        }

        private void ShowLoadingScreen(global::System.Action invock)
        {
            CloseAllPanel();
            if (m_loadingScren == null)
            {
                // Loaded through ObjectCreator from the path in GlobalConst rather than from a
                // serialized prefab field; the Loadingscreen getter returns null until this has
                // run once.
                m_loadingScren = ObjectCreator<LoadingScreen>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.UILoadingScreenPath, m_panel.transform);
            }
            if (!m_poolPanel.Contains(m_loadingScren))
            {
                m_poolPanel.Add(m_loadingScren);
                m_loadingScren.Initialize();
            }

            m_loadingScren.Show();
            // The callback is handed over after Show, so the screen is already visible when it
            // receives the action.
            m_loadingScren.SetData(invock);
           
        }

        /// <summary>
        /// Window pattern: create under the window root on first use and pool it if absent, then
        /// Initialize and fill it on every call before Show. Unlike panels, it is initialized on
        /// each show, and showing a window never closes the others, so several can be pooled at
        /// once.
        /// </summary>
        private void ShowLevelComplete(LevelData data)
        {

            if (m_levelComplete == null)
            {
                m_levelComplete = Instantiate(m_levelComplitObj, m_window.transform).GetComponent<LevelComplete>();
            }
            if (!m_poolWindow.Contains(m_levelComplete))
            {
                m_poolWindow.Add(m_levelComplete);
            }
            m_levelComplete.Initialize();
            m_levelComplete.SetData(data);
            m_levelComplete.Show();
        }

        private void ShowLevelBegin(string main, List<string> subSprites, global::System.Action onFinish)
        {
            if (m_levelBegin == null)
            {
                m_levelBegin = Instantiate(m_levelBeginObj, m_window.transform).GetComponent<LevelBegin>();
            }
            if (!m_poolWindow.Contains(m_levelBegin))
            {
                m_poolWindow.Add(m_levelBegin);
            }
            m_levelBegin.Initialize();
            m_levelBegin.SetData(main, subSprites,onFinish);
            m_levelBegin.Show();
        }

        private void ShowOptions()
        {
            
            if (m_options == null)
            {
                m_options = Instantiate(m_optionsPrefab, m_window.transform).GetComponent<Options>();
            }

            if (!m_poolWindow.Contains(m_options))
            {
                m_poolWindow.Add(m_options);
            }
            m_options.Initialize();
            m_options.Show();
        }

        /// <summary>
        /// Public like the dialog methods, so it is called directly rather than through the event
        /// holder; levelModel and onFinish go to Initialize instead of a separate SetData.
        /// </summary>
        public void ShowBotDifficulty(LevelModel levelModel, global::System.Action onFinish)
        {
            if (m_botDifficulty == null)
            {
                m_botDifficulty = Instantiate(m_botDifficultyPrefab, m_window.transform).GetComponent<BotDifficulty>();
            }

            if (!m_poolWindow.Contains(m_botDifficulty))
            {
                m_poolWindow.Add(m_botDifficulty);
            }
            m_botDifficulty.Initialize(levelModel, onFinish);
            m_botDifficulty.Show();
        }

        /// <summary>
        /// Subscribed to two events; whichever one fires, the same cached window is re-initialized
        /// and shown.
        /// </summary>
        private void ShowDifficultyWindow()
        {
            if (m_difficultyselect == null)
            {
                m_difficultyselect = Instantiate(m_difficultyselectPrefab, m_window.transform).GetComponent<Difficulty>();
            }

            if (!m_poolWindow.Contains(m_difficultyselect))
            {
                m_poolWindow.Add(m_difficultyselect);
            }
            m_difficultyselect.Initialize();
            m_difficultyselect.Show();
        }

        private void ShowProfiles()
        {
            
            if (m_listProfils == null)
            {
                m_listProfils = Instantiate(m_listProfilsPrefab, m_window.transform).GetComponent<ListPlayers>();
            }

            if (!m_poolWindow.Contains(m_listProfils))
            {
                m_poolWindow.Add(m_listProfils);
            }
            m_listProfils.Initialize();
            m_listProfils.Show();
        }

        private void ShowCreateProfile()
        {
            if (m_createProfile == null)
            {
                m_createProfile = Instantiate(m_createProfilePrefab, m_window.transform).GetComponent<CreateProfile>();
            }

            if (!m_poolWindow.Contains(m_createProfile))
            {
                m_poolWindow.Add(m_createProfile);
            }
            m_createProfile.Initialize();
            m_createProfile.Show();
        }

        private void OnExit()
        {
            // Application.Quit is ignored when running inside the Unity editor.
            Application.Quit();
        }

        /// <summary>
        /// Closes and unpools the panel, then picks what to reveal: the HUD if it is still pooled,
        /// otherwise the most recently pooled panel. For example, with a pool of [Splash, MainMenu,
        /// Credits], closing Credits shows MainMenu; with [MainMenu, IngamePanel, ScreenHistory],
        /// closing ScreenHistory shows the HUD. At least one panel must remain pooled; with none
        /// left, Count-1 is -1 and indexing throws ArgumentOutOfRangeException.
        /// </summary>
        private void ClosePanel(IPanel panel)
        {
            panel.Close();
            // If the panel was not pooled, Remove leaves the list unchanged, but Close above has
            // already run on it.
            m_poolPanel.Remove(panel);
            if (m_poolPanel.Contains(m_ingamePanel))
            {
                m_ingamePanel.Show();
                return;
            }

            m_poolPanel[m_poolPanel.Count-1].Show();
        }

        /// <summary>
        /// Closes every panel but keeps each one in the pool, so a later Show of the same panel
        /// skips Initialize.
        /// </summary>
        private void CloseAllPanel()
        {
            foreach (IPanel panel in m_poolPanel)
            {
                panel.Close();
            }
        }

        private void CloseWindow(IWindow window)
        {
            // Removes the window before closing it; List.Remove drops only the first match and
            // ignores windows that are not pooled. m_window keeps its current state until
            // ChangeStateWindows runs.
            m_poolWindow.Remove(window);
            window.Close();
        }

        private void CloswAllWindow()
        {
            foreach (IWindow window in m_poolWindow)
            {
                window.Close();
            }
            m_poolWindow.Clear();
            // After Clear the count is 0, so this always hides the root. Each window will be
            // pooled again the next time its Show method runs.
            m_window.SetActive(m_poolWindow.Count > 0);
        }

        private void ChangeStateWindows()
        {
            // For example, one open YesNoDialog gives a count of 1 and activates the root; after
            // CloseWindow removes it, the count is 0 and the next call hides the root.
            m_window.SetActive(m_poolWindow.Count > 0);
        }

        private void ShowIngameMenu()
        {
            if (m_ingameMenu == null)
            {
                m_ingameMenu = Instantiate(m_ingameMenuPrefab, m_window.transform).GetComponent<IngameMenu>();
            }

            if (!m_poolWindow.Contains(m_ingameMenu))
            {
                m_poolWindow.Add(m_ingameMenu);
            }
            m_ingameMenu.Initialize();
            m_ingameMenu.Show();
        }

        private void ShowWindowBuy(int chapter, int fragmerntcount, global::System.Action onFinish)
        {
            if (m_buyWindow == null)
            {
                m_buyWindow = Instantiate(m_buyWindowObject, m_window.transform).GetComponent<BuyWindow>();
            }

            if (!m_poolWindow.Contains(m_buyWindow))
            {
                m_poolWindow.Add(m_buyWindow);
            }
            m_buyWindow.Initialize();
            // SetData runs after Initialize on every call, so the chapter, fragment count and
            // callback from this call are applied once Initialize has finished.
            m_buyWindow.SetData(chapter, fragmerntcount, onFinish);
            m_buyWindow.Show();
        }

        private void ShowStarMenu()
        {
            if (m_starMenuWindow == null)
            {
                m_starMenuWindow = Instantiate(m_starMenuWindowPrefab, m_window.transform).GetComponent<StarMenuWindow>();
            }

            if (!m_poolWindow.Contains(m_starMenuWindow))
            {
                m_poolWindow.Add(m_starMenuWindow);
            }
            m_starMenuWindow.Initialize();
            m_starMenuWindow.Show();
        }

        private void ShowPuzzleWindow(int puzzles)
        {
            if (m_puzzleWindow == null)
            {
                m_puzzleWindow = Instantiate(m_puzzleWindowPrefab, m_window.transform).GetComponent<PuzzleWindow>();
            }

            if (!m_poolWindow.Contains(m_puzzleWindow))
            {
                m_poolWindow.Add(m_puzzleWindow);
            }
            m_puzzleWindow.Initialize();
            // puzzles is forwarded to SetData after Initialize each time the window is shown.
            m_puzzleWindow.SetData(puzzles);
            m_puzzleWindow.Show();
        }

        public Vector3 MatchThreeCounterOnePosition
        {
            get
            {
                if (m_ingamePanel != null)
                {
                    // Reads IngamePanel.TaskOnePosition and, like the other position getters,
                    // gives Vector3.zero before the HUD exists.
                    return m_ingamePanel.TaskOnePosition;
                }

                return Vector3.zero;
            }
        }

        /// <summary>
        /// Subscribed to OnShowChoiceAvatarWindowEvent and follows the same window pattern: create
        /// once, pool if absent, Initialize and Show on every call.
        /// </summary>
        private void ShowAvatarChoiceWindow()
        {
            if (m_avatarChoice == null)
            {
                m_avatarChoice = Instantiate(m_avatarChoicePrefab, m_window.transform).GetComponent<AvatarChoice>();
            }

            if (!m_poolWindow.Contains(m_avatarChoice))
            {
                m_poolWindow.Add(m_avatarChoice);
            }
            m_avatarChoice.Initialize();
            m_avatarChoice.Show();
        }
    }
}
