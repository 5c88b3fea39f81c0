/*
 * Runs a memory (pair-matching) level made of stacked layers of face-down cards. The build step
 * instantiates one layer prefab for each layer number in the level model and fills a per-layer
 * list of cards still on the board. Only the last-built layer is left clickable. Match events from
 * the cards shrink that list. When the list empties, the top layer is destroyed and the next one
 * is enabled, and clearing the last layer scores and completes the level. A shared timer drives
 * the in-game clock, and when the profile mode is above zero it also sets a time limit that loses
 * the level.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace Assets.Scripts.Core.Level.Memory
{
    public class LevelMemory : LevelBase
    {
        [SerializeField]
        private List<Sprite> m_sprites;
        [SerializeField]
        private List<GameObject> m_layersObject;
        [SerializeField]
        private GameObject m_block;
        protected Timer m_timer;

        private List<MemoryLayer> m_layers;
        private List<int> m_usedIndexSprits;

        /// <summary>
        /// Maps each layer number from the model to the cards of that layer still on the board.
        /// MemoryLayer.Initialize fills these lists, and matches remove cards from them.
        /// </summary>
        private Dictionary<int, List<MemoryItem>> m_pair;

        /// <summary>
        /// Key of the layer in play. After the build it is the last layer number in the model, and
        /// each cleared layer decrements it.
        /// </summary>
        private int m_currentLayer;
        private int m_currentScore;
        private int m_indexLayer;

        /// <summary>
        /// Flat bonus added to the completion score in both modes.
        /// </summary>
        private int m_bonuseScore = 500;
        private LevelModel _levelModel { get { return m_levelModel; } }

        public override void Initialize(LevelModel levelModel)
        {
            base.Initialize(levelModel);
            ApplicationContainer.Instance.AudioController.PlayRandomMusic();
            InitEvent();
            IniteObjects();
        }

        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnItemMatchEvent += OnChavkActiveItem;
            ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
            ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            ApplicationContainer.Instance.EventHolder.OnShowHidBlockEvent += ShowHidBlocker;
        }

        public override void OnRestart()
        {
            base.OnRestart();
            ApplicationContainer.Instance.EventHolder.OnDestroyItem();
            IniteObjects();
        }

        /// <summary>
        /// Rebuilds the board from scratch for both the first load and a restart. Old layers are
        /// destroyed and per-run state is reset before any layer is built, because GetSprite relies
        /// on an empty m_usedIndexSprits to hand out distinct sprites.
        /// </summary>
        private void IniteObjects()
        {
            ApplicationContainer.Instance.EventHolder.OnShowLoadingScreen(null);
            if (m_layers != null && m_layers.Count > 0)
            {
                foreach (var layer in m_layers)
                {
                    Destroy(layer);
                }
            }

            m_layers = new List<MemoryLayer>();
            m_usedIndexSprits = new List<int>();
            m_currentScore = 0;

            m_pair = new Dictionary<int, List<MemoryItem>>();

            m_currentLayer = 0;
            foreach (var i in _levelModel.Layers)
            {
                var temp = i;

                // The layer number doubles as the index into m_layersObject, so the prefab list
                // must cover every number in Layers.
                MemoryLayer layer = Instantiate(m_layersObject[i], transform).GetComponent<MemoryLayer>();
                m_pair.Add(temp, new List<MemoryItem>());
                layer.Initialize(GetSprite, m_pair[temp]);
                m_currentLayer = temp;
                m_layers.Add(layer);

                // Each new layer disables the colliders of the layer built before it, so after the
                // loop only the last layer accepts clicks.
                if (m_layers.Count > 1)
                {
                    m_layers[m_layers.Count - 2].ActiveLayer(false);
                }
                m_indexLayer++;
            }

            // Through the subscription made in InitEvent, this reaches BuildLevelComplit, which
            // leads to the level intro.
            ApplicationContainer.Instance.EventHolder.OnBuildLevelComplite();

            // On restart the existing timer is reused. Its handler is detached here and
            // re-attached at the end of the method, so ChangeLevelTime stays subscribed exactly
            // once.
            if (m_timer == null)
            {
                m_timer = AddTimer();
            }
            else 
            {
                m_timer.OnChangeTimEvent -= ChangeLevelTime;
                m_timer.Stop();
            }

            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                // Mode 1 gets the full model time, and higher modes lose a fraction of it. For
                // example, Time 120 with a coefficient of 0.25 gives 120 - 30 = 90 seconds.
                float levelTime = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1 ? _levelModel.Time : 
                    _levelModel.Time - _levelModel.Time * ApplicationContainer.Instance.GlobalConst.HARD_MOD_COOFICIENT;
                m_timer.Init(levelTime, () =>
                {
                    LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
                });
            }
            else 
            {
                m_timer.Init();
            }

            ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore);

            ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCurentItems());

            m_timer.OnChangeTimEvent += ChangeLevelTime;
        }


        /// <summary>
        /// Returns a random sprite not yet used in this build, so every pair across all layers gets
        /// its own picture. m_sprites needs at least as many entries as there are pairs in the
        /// level.
        /// </summary>
        private Sprite GetSprite()
        {
            int index = -1;

            if (m_sprites.Count > 0)
            {
                do
                {
                    index = UnityEngine.Random.Range(0, m_sprites.Count);
                } while (m_usedIndexSprits.Contains(index));
            }

            m_usedIndexSprits.Add(index);
            return m_sprites[index];
        }

        protected override void LoseLevel(string message)
        {
            base.LoseLevel(message);
        }

        /// <summary>
        /// Handles a matched pair raised by the cards: it removes both from the current layer's
        /// list, adds 20 points and refreshes the panel. When the list empties, it destroys the
        /// last entry of m_layers, which is the top layer, and re-enables the colliders of the
        /// layer below.
        /// </summary>
        private void OnChavkActiveItem(List<MemoryItem> items)
        {
            foreach (var item in items)
            {
                m_pair[m_currentLayer].Remove(item);
            }
            m_currentScore += 20;

            ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore);
            ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCurentItems());

            if (m_pair[m_currentLayer].Count == 0)
            {
                Debug.Log("Current layer = " + m_layers.Count);
                m_layers[m_layers.Count - 1].OnDestroy();
                m_layers.Remove(m_layers[m_layers.Count - 1]);
                m_pair.Remove(m_currentLayer);
                // Moves the key down by one for the next layer in play.
                m_currentLayer--;
                Debug.Log("Current layer = " + m_layers.Count);
                if (m_layers.Count > 0)
                {
                    m_layers[m_layers.Count - 1].ActiveLayer(true);
                }
                if (m_layers.Count == 0)
                {
                    OnComplete();
                }
            }
        }

        /// <summary>
        /// Stops the timer, computes the score, picks the star count and fills m_levelData before
        /// the base class finishes the level.
        /// </summary>
        public override void OnComplete()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }

            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                // Remaining time is worth 50 points per second, plus the bonus. For example, 30.4
                // s left gives 1520 + 500 = 2020.
                m_score = (int)(m_timer.CurrentTime * 50) + m_bonuseScore;
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Sorting in descending order puts the best bot first, so the player's score is
                // set 150 above it. The sort also reorders the model's own list, which is then
                // stored in m_levelData.BotScore.
                _levelModel.BotScore.Sort((a, b) => b.Value - a.Value);
                m_score = _levelModel.BotScore[0].Value + 150;
                // The time term is clamped to the range 0 to Time before it is multiplied by 50,
                // and then the bonus is added.
                m_scoreLevelComplete = (int)(Mathf.Clamp(_levelModel.Time - m_timer.CurrentTime, 0, _levelModel.Time) * 50) + m_bonuseScore;
            }

            // The level earns three stars when m_score exceeds TotalScore times the three-star
            // factor, two when it exceeds TotalScore times the two-star factor, and otherwise one.
            var starNumber = _levelModel.TotalScore *  ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 : 
                _levelModel.TotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1;
            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.LevelNumber = _levelModel.LevelNumber;
            m_levelData.StarCount = starNumber;
            m_levelData.BotScore = _levelModel.BotScore;

            base.OnComplete();
        }

        /// <summary>
        /// Hints the last remaining card of the current layer and its partner with the same Key,
        /// appending their local x/y positions to the base list. The current layer must still hold
        /// cards.
        /// </summary>
        public override List<Vector2> OnHint()
        {
            MemoryItem temp = m_pair[m_currentLayer][m_pair[m_currentLayer].Count - 1];
            List<Vector2> tempList = base.OnHint();
            tempList.Add(new Vector2(temp.transform.localPosition.x, temp.transform.localPosition.y));
            temp = m_pair[m_currentLayer].Find(it => it.Key == temp.Key && it != temp);
            tempList.Add(new Vector2(temp.transform.localPosition.x, temp.transform.localPosition.y));

            return tempList;
        }

        private void ChangeLevelTime(float currentTime)
        {
            // Formats seconds as m:ss. For example, 125.7 becomes "2:05".
            ApplicationContainer.Instance.EventHolder.OnChangeTimInIngamePanel($"{(int)(currentTime / 60)}:{(int)(currentTime % 60):00}");
        }

        /// <summary>
        /// Counts the cards left in all layers and halves the total to get pairs. For example, 12 +
        /// 8 cards gives 10.
        /// </summary>
        private int CalculateCurentItems()
        {
            int temp = 0;

            foreach(var item in m_pair)
            {
                temp += item.Value.Count;
            } 

            return temp / 2;
        }

        /// <summary>
        /// Pauses the timer while the level-type intro is shown. When the intro is dismissed, the
        /// callback resumes the timer and lowers the input blocker.
        /// </summary>
        private void ShowLevelBegin()
        {
            List<string> descriptions = new List<string>();
            if (m_timer != null)
            {
                m_timer.Stop();
            }

            ApplicationContainer.Instance.EventHolder.OnShowLevelBegin(_levelModel.Type, descriptions, () =>
            {
                m_timer.Resume();
                ShowHidBlocker(false);
            });
        }

        /// <summary>
        /// Shows or hides the overlay that the cards raise during flip and match animations.
        /// </summary>
        private void ShowHidBlocker(bool flag)
        {
            m_block.SetActive(flag);
        }

        /// <summary>
        /// Removes the same four handlers that InitEvent added, so the global event holder stops
        /// calling this level once it unloads.
        /// </summary>
        public override void UnloadData()
        { 
            ApplicationContainer.Instance.EventHolder.OnItemMatchEvent -= OnChavkActiveItem;
            ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
            ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            ApplicationContainer.Instance.EventHolder.OnShowHidBlockEvent -= ShowHidBlocker;
            base.UnloadData();
        }

        /// <summary>
        /// Passes ShowLevelBegin to the loading screen's OnLoadingStart, and only does so when a
        /// loading screen exists.
        /// </summary>
        private void BuildLevelComplit()
        {
            if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
            {
                ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }
        }
    }
}
