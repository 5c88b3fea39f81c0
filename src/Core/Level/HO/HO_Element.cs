/*
 * Drives one clickable item in a hidden-object level: it reacts to clicks by item type (crystal,
 * bomb, staying item or ordinary item), makes a selected item bob in place, and animates it away
 * when it is matched. Instances coordinate through the shared event holder. Each one subscribes
 * its handlers in InitEvents when initialized and removes them in UnInitEvent on match, Destroy or
 * OnDestroy. Selecting an item broadcasts OnItemActive, so every other subscribed element runs
 * CheckActiveItem and stops its own bobbing unless it pairs with that item. One coroutine handle,
 * m_oscillation, is shared by player bobbing, bot bobbing and MoveTo, which stops it before any
 * move so the two do not both write the position.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    public class HO_Element : LevelItem
    {
        [SerializeField]
        private GameObject m_magicAnimationObject;

        /// <summary>
        /// Sign, +1 or -1, multiplied into each vertical (m_direct) or horizontal (m_directBot)
        /// oscillation step; it flips at each bound and keeps its value between runs.
        /// </summary>
        private int m_direct = 1;
        private int m_directBot = 1;

        /// <summary>
        /// Bounds set from the current position plus or minus m_offsetOscillation when bobbing
        /// starts; for example, y = 2 gives m_up 2.15 and m_down 1.85.
        /// </summary>
        private float m_up;
        private float m_down;
        private float m_right;
        private float m_left;
        /// <summary>
        /// Handle of whichever oscillation coroutine is running, kept so it can be stopped before a
        /// move, a match, a deactivation or a bomb blast.
        /// </summary>
        private Coroutine m_oscillation;
        private bool m_isMoveUp = true;
        private bool m_isMoveRight = true;
        private float m_offsetOscillation = 0.15f;
        private float m_oscillationSpeed = 1.1f;
        /// <summary>
        /// m_isStaying marks an item that stays on the board after being matched;
        /// m_isActivForStaying is set by MatchItem, and from then on clicks send the item to a
        /// random spot.
        /// </summary>
        private bool m_isStaying;
        private bool m_isActivForStaying;
        /// <summary>
        /// -1 means the item has no pair; CheckActiveItem treats an item with a negative key as a
        /// non-partner.
        /// </summary>
        private int m_keyInPair = -1;
        private float m_timeMoveAndRotate = 0.3f;

        private float m_waitTimeForAssociations = 0.25f;
        /// <summary>
        /// Time.time at which another bomb's blast last hit this bomb; OnMouseDown ignores clicks
        /// until m_bombDeativationDuration seconds have passed since then.
        /// </summary>
        private float m_bombDeativationTime;
        private float m_bombDeativationDuration = 1f;
        /// <summary>
        /// z that MatchItem restores on staying items; it is set through SetStartZ.
        /// </summary>
        private float m_startZ;
        /// <summary>
        /// Stops a crystal from being collected twice while its fly-away animation is still
        /// running.
        /// </summary>
        private bool m_isCristalFound;

        public int KeyPair
        {
            get { return m_keyInPair; }
            set { m_keyInPair = value; }
        }

        /// <summary>
        /// Both overloads that take a BoxType store it themselves after the base call, which does
        /// not receive it, and then subscribe to the shared events.
        /// </summary>
        public override void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble = false)
        {
            base.Initialize(sprite, elementType, isDrugble);
            Debug.Log("setting boxtype to " + boxType);
            m_boxType = boxType;
            InitEvents();
        }

        public override void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble, bool isStaying)
        {
            base.Initialize(sprite, elementType, isDrugble);
            m_isStaying = isStaying;
            m_boxType = boxType;
            InitEvents();
        }

        /// <summary>
        /// Leaves m_boxType and m_isStaying unchanged and only subscribes to events.
        /// </summary>
        public override void Initialize(Sprite sprite, ElementType elementType)
        {
            base.Initialize(sprite, elementType);
            InitEvents();
        }

        /// <summary>
        /// Checks in order: crystal, then bomb, then a staying item that has already been matched,
        /// and otherwise falls through to the base click handling.
        /// </summary>
        public override void OnMouseDown()
        {
            if (m_currentType == ElementType.Cristal)
            {
                if (m_isCristalFound)
                {
                    return;
                }
                m_isCristalFound = true;
                ApplicationContainer.Instance.AudioController.PlaySound("ho/crystal_find_1");
                ApplicationContainer.Instance.EventHolder.OnCristalFaund();
                // If the game state has no entry for this tutorial key, the first crystal found
                // closes the tutorial step, reloads the panel and resumes the timer, then stores
                // the key so this happens only once.
                if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12) == false)
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStepTutorial.Invoke();
                    ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
                    ApplicationContainer.Instance.EventHolder.OnResumTimer();
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12, 1);
                }

                // Places the crystal 10 units below the hint button's z, then shrinks it to zero
                // while it flies to the button's x/y over 0.5 s, and destroys it on arrival.
                transform.position = new Vector3(transform.position.x, transform.position.y, ApplicationContainer.Instance.UIController.HintButtonPosition.z - 10);
                SetLayerIndex(10);

                ScaleTo(Vector3.zero, 0.5f);
                MoveTo(new Vector3(ApplicationContainer.Instance.UIController.HintButtonPosition.x, ApplicationContainer.Instance.UIController.HintButtonPosition.y, this.transform.localPosition.z), () =>
                {
                    Destroy();
                }, 0.5f);
            }
            else if (m_currentType == ElementType.Bomb)
            {
                // If a blast hit this bomb at Time.time 5.0, clicks before 6.0 do nothing. Destroy
                // unsubscribes this bomb before the broadcast, so only the other elements receive
                // it as the blast origin.
                if (Time.time > m_bombDeativationTime + m_bombDeativationDuration)
                {
                    ApplicationContainer.Instance.AudioController.PlaySound("ho/bomb_explode");
                    Destroy();
                    ApplicationContainer.Instance.EventHolder.OnBombActive(this);
                }
            }
            else if (m_isActivForStaying && m_isStaying && IsAvailableForClick)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("ho/leaves_move_1");
                // Random point kept 1 unit inside each screen edge.
                Vector3 posVector = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x + 1, ApplicationContainer.Instance.ScrenMaxPoint.x - 1),
                    UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y + 1, ApplicationContainer.Instance.ScrenMaxPoint.y - 1), this.transform.localPosition.z);

                MoveTo(posVector, null, 2, 1.5f);
            }
            else
            {
                // The integer Random.Range excludes its maximum, so the suffix is 1, 2 or 3.
                ApplicationContainer.Instance.AudioController.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4));
                base.OnMouseDown();
            }
        }

        private void OnBecameVisible()
        {
        }
        private void OnBecameInvisible()
        {
        }

        /// <summary>
        /// Toggles player selection on release. Crystals and bombs are handled entirely in
        /// OnMouseDown, and OnBoxClick(-1) fires for every other release that passes the
        /// availability check.
        /// </summary>
        public override void OnMouseUp()
        {
            if (IsAvailableForClick)
            {
                if ((m_currentType == ElementType.Cristal) || (m_currentType == ElementType.Bomb))
                {
                    return;
                }
                base.OnMouseUp();
                if (!IsActiveByBot && IsAvailableForPlayer)
                {
                    // Bobbing starts only if the item ended within 0.1 of m_startPos, that is, it
                    // was clicked rather than dragged. List items never start bobbing.
                    if (!IsActive && Vector3.Distance(m_startPos, this.transform.localPosition) < 0.1f && m_currentType != ElementType.List)
                    {
                        m_up = this.transform.localPosition.y + m_offsetOscillation;
                        m_down = this.transform.localPosition.y - m_offsetOscillation;
                        IsActive = true;
                        IsTargetedByBot = false;
                        m_oscillation = StartCoroutine(Oscillation());
                        ApplicationContainer.Instance.EventHolder.OnItemActive(this);
                    }
                    else if (IsActive && m_oscillation != null)
                    {
                        // A second click on the bobbing item stops it and clears the selection.
                        StopCoroutine(m_oscillation);
                        IsActive = false;
                    }
                }

                ApplicationContainer.Instance.EventHolder.OnBoxClick(-1);
            }
        }

        /// <summary>
        /// Bot selection of this element: any bobbing already running is stopped and replaced by
        /// horizontal bobbing, and the selection is broadcast like a player click. Crystals are
        /// ignored.
        /// </summary>
        public void OnBotClick(LevelItem hoElement)
        {
            if (hoElement == this)
            {
                if (m_currentType != ElementType.Cristal)
                {
                    m_right = this.transform.localPosition.x + m_offsetOscillation;
                    m_left = this.transform.localPosition.x - m_offsetOscillation;
                    IsActive = true;
                    if (m_oscillation != null)
                    {
                        StopCoroutine(m_oscillation);
                    }
                    m_oscillation = StartCoroutine(BotOscillation());
                    ApplicationContainer.Instance.EventHolder.OnItemActive(this);
                }
            }
        }

        /// <summary>
        /// Stops bobbing first, so the oscillation coroutine cannot keep changing the position
        /// while the base move runs.
        /// </summary>
        public override void MoveTo(Vector3 endPos, Action onFinish = null, float time = 2)
        {
            if (m_oscillation != null)
            {
                StopCoroutine(m_oscillation);
                m_oscillation = null;
            }

            base.MoveTo(endPos, onFinish, time);
        }

        public void SetStartZ(float startZ)
        {
            m_startZ = startZ;
        }


        /// <summary>
        /// Sends a matched item off by level kind. A staying item is instead returned to its
        /// resting layer and z and stays on the board.
        /// </summary>
        public void MatchItem(Vector2 endPosition, Vector2? scaleVector = null)
        {
            m_isMatchItem = true;

            // A non-staying item must be active. It unsubscribes so it no longer reacts to events,
            // moves 5 closer in z, straightens its rotation, and flies to (0, 0.5) in 0.3 s before
            // the level-specific step.
            if (IsActive && !m_isStaying)
            {
                UnInitEvent();

                this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 5);
                m_spriteRenderer.sortingOrder = 5;
                RotateTo(Vector3.zero, m_timeMoveAndRotate);
                if (m_currentType == ElementType.HoElementBig || m_currentType == ElementType.HoElementSmol)
                {
                    ScaleTo(Vector3.one, m_timeMoveAndRotate);
                }
                Vector3 pos = new Vector3(0f, 0.5f, this.transform.localPosition.z);

                if (this.m_oscillation != null)
                {
                    this.StopCoroutine(this.m_oscillation);
                    this.m_oscillation = null;
                }

                MoveTo(pos, () =>
                {
                    // Association level: the silhouette target is found by the sprite mapped from
                    // KeyPair and captured before the waits. After 0.25 s the sprite is swapped,
                    // and after another 0.5 s the item shrinks to half size and flies to the
                    // target, then reports and destroys itself.
                    if ((ApplicationContainer.Instance.LevelController.CurrentLevel is LevelAssociations))
                    {
                        Vector3 v = ApplicationContainer.Instance.UIController.SiluetsInCard.Find(it => it.Key == ((LevelAssociations)ApplicationContainer.Instance.LevelController.CurrentLevel).SpritesDictoinary[KeyPair]).Value.position;

                        // The magic effect is spawned at the item's spot and removed after 2 s,
                        // independent of the item's own lifetime.
                        GameObject obj = Instantiate(m_magicAnimationObject, this.transform.parent);
                        obj.transform.localPosition = this.transform.localPosition;
                        DestroyObject(obj, 2f);
                        StartCoroutine(WaitForTransformation(m_waitTimeForAssociations, () =>
                        {
                            m_spriteRenderer.sprite = ((LevelAssociations)ApplicationContainer.Instance.LevelController.CurrentLevel).SpritesDictoinary[KeyPair];
                            m_spriteRenderer.sortingOrder = 11;
                            StartCoroutine(WaitForTransformation(2 * m_waitTimeForAssociations, () =>
                            {
                                ScaleTo(new Vector3(0.5f, 0.5f), m_timeMoveAndRotate);
                                MoveTo(new Vector3(v.x, v.y, this.transform.localPosition.z), () =>
                                {
                                    ApplicationContainer.Instance.EventHolder.OnChangeImageInSiluet(m_spriteRenderer.sprite, false, KeyPair);
                                    Destroy();
                                }, m_timeMoveAndRotate);
                            }));
                        }));
                    }
                    else if ((ApplicationContainer.Instance.LevelController.CurrentLevel as LevelHO).IsSiluet)
                    {
                        // Silhouette level: the target silhouette is the one whose key is this
                        // item's current sprite.
                        Vector2 v = ApplicationContainer.Instance.UIController.SiluetsInCard.Find(it => it.Key == m_spriteRenderer.sprite).Value.position;

                        ScaleTo(new Vector3(0.5f, 0.5f), m_timeMoveAndRotate);
                        m_spriteRenderer.sortingOrder = 11;
                        MoveTo(new Vector3(v.x, v.y, this.transform.localPosition.z), () =>
                        {
                            ApplicationContainer.Instance.EventHolder.OnChangeImageInSiluet(m_spriteRenderer.sprite, false, KeyPair);
                            Destroy();
                        }, m_timeMoveAndRotate);
                    }
                    else
                    {
                        // Plain level: the item flies to the caller's endPosition, scaled only
                        // when a scale is given, and is destroyed on arrival.
                        if (scaleVector.HasValue)
                        {
                            ScaleTo(scaleVector.Value, m_timeMoveAndRotate);
                        }

                        MoveTo(new Vector3(endPosition.x, endPosition.y, this.transform.localPosition.z), () =>
                        {
                            Destroy();
                        }, m_timeMoveAndRotate);
                    }
                }, m_timeMoveAndRotate);
            }

            // Cannot run together with the block above, which requires !m_isStaying. IsActive
            // stays true, and m_isActivForStaying switches later clicks to the random scatter in
            // OnMouseDown.
            if (m_isStaying)
            {
                SetLayerIndex(0);
                this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, m_startZ);

                if (this.m_oscillation != null)
                {
                    this.StopCoroutine(this.m_oscillation);
                    this.m_oscillation = null;
                }

                this.IsActive = true;
                m_isActivForStaying = true;
            }
        }

        /// <summary>
        /// Moves the item 1 unit closer in z and tells the event holder a card is moving. It then
        /// turns and flies onto endTransform in 0.3 s, shows the card magic at the target's world
        /// position, and destroys itself.
        /// </summary>
        public void MatchCardItem(Transform endTransform, bool isTargetCounter = true, bool isTargetPlayerPortrait = true)
        {
            this.transform.position += new Vector3(0, 0, -1);
            ApplicationContainer.Instance.EventHolder.OnChangeCardMoving(true);
            RotateTo(endTransform.eulerAngles, m_timeMoveAndRotate);
            MoveTo(endTransform.localPosition + new Vector3(0, 0, -1), () =>
                {
                    ApplicationContainer.Instance.EventHolder.ShowMagicForCard(endTransform.position, isTargetCounter, isTargetPlayerPortrait);
                    Destroy();
                }, m_timeMoveAndRotate);
        }

        /// <summary>
        /// Delay helper for the chained steps in MatchItem; a null callback just ends the wait.
        /// </summary>
        private IEnumerator WaitForTransformation(float waitTime, Action onFinish)
        {
            yield return new WaitForSeconds(waitTime);
            if (onFinish != null)
            {
                onFinish();
            }
        }

        public void SetShader(string shaderName)
        {
            // Reading material gives this renderer its own material instance, so the shader change
            // does not affect other items.
            m_spriteRenderer.material.shader = Shader.Find(shaderName);
        }

        /// <summary>
        /// Each frame moves y by m_direct × deltaTime × 1.1; with the 0.3 band, one sweep takes
        /// about 0.27 s. The item passes a bound slightly before it turns, and m_isMoveUp makes
        /// each crossing flip the direction only once.
        /// </summary>
        private IEnumerator Oscillation()
        {
            while (true)
            {
                yield return null;
                if (transform.localPosition.y > m_up && m_isMoveUp)
                {
                    m_direct *= -1;
                    m_isMoveUp = false;
                }

                if (transform.localPosition.y < m_down && !m_isMoveUp)
                {
                    m_direct *= -1;
                    m_isMoveUp = true;
                }

                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y +
                    m_direct * Time.deltaTime * m_oscillationSpeed, transform.localPosition.z);
            }
        }
        /// <summary>
        /// Horizontal version of Oscillation used for bot selection, with its own sign and flag,
        /// between m_left and m_right.
        /// </summary>
        private IEnumerator BotOscillation()
        {
            while (true)
            {
                yield return null;
                if (transform.localPosition.x > m_right && m_isMoveRight)
                {
                    m_directBot *= -1;
                    m_isMoveRight = false;
                }

                if (transform.localPosition.x < m_left && !m_isMoveRight)
                {
                    m_directBot *= -1;
                    m_isMoveRight = true;
                }

                transform.localPosition = new Vector3(transform.localPosition.x + m_directBot * Time.deltaTime
                    * m_oscillationSpeed, transform.localPosition.y, transform.localPosition.z);
            }
        }

        /// <summary>
        /// Handler for OnItemDeactivate: clears the player, bot and bot-card flags and stops any
        /// bobbing.
        /// </summary>
        private void DeactivateItem()
        {
            IsActive = false;
            IsActiveByBot = false;
            IsActiveByBotCard = false;
            if (m_oscillation != null)
            {
                StopCoroutine(m_oscillation);
                m_oscillation = null;
            }
        }

        /// <summary>
        /// When another element is selected, this one stops bobbing if that element has no key, has
        /// a different key, or has the same key and the same non-Default type, or if this one is
        /// IsBlockedBySiluet. Elements selected by a bot on either side are left alone.
        /// </summary>
        private void CheckActiveItem(LevelItem item)
        {
            if (item != this)
            {
                // Uses the UnityEngine.Object bool conversion, so this is true only for a live
                // HO_Element.
                if ((item as HO_Element) != false)
                {

                    if ((item as HO_Element).KeyPair < 0 ||
                        ((item as HO_Element).KeyPair != KeyPair || IsBlockedBySiluet ||
                        (item as HO_Element).KeyPair == KeyPair && m_currentType != ElementType.Default
                        && (item as HO_Element).CurrentType == m_currentType))
                    {
                        if (IsActive && !item.IsActiveByBot && !item.IsActiveByBotCard && !IsActiveByBot && !IsActiveByBotCard)
                            if (m_oscillation != null)
                            {
                                StopCoroutine(m_oscillation);
                                IsActive = false;
                                m_oscillation = null;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every other element when a bomb goes off. Clicks are disabled, bobbing and any
        /// current move are stopped, and the element flies to the bomb's spot and then to a random
        /// point inside the level bounds.
        /// </summary>
        private void BombActiva(LevelItem item)
        {
            if (item != null && item != this)
            {

                IsAvailableForClick = false;
                if (m_currentType == ElementType.Bomb)
                {
                    // A bomb hit by the blast records the time for the click delay in OnMouseDown.
                    m_bombDeativationTime = Time.time;
                }

                if (item == null)
                {
                    Debug.Log("Item null");
                }
                if (this == null)
                {
                    Debug.Log("This Null");
                }
                if (IsActive && m_oscillation != null)
                {
                    StopCoroutine(m_oscillation);
                    m_isActive = false;
                    m_oscillation = null;
                }

                if (m_move != null)
                {
                    StopCoroutine(m_move);
                }

                this.MoveTo(new Vector3(item.transform.localPosition.x, item.transform.localPosition.y,
                    base.transform.localPosition.z), () =>
                {
                    Vector3 posVector = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.LevelController.CurrentLevel.MinPoint.x,
                        ApplicationContainer.Instance.LevelController.CurrentLevel.MaxPoint.x),
                        UnityEngine.Random.Range(ApplicationContainer.Instance.LevelController.CurrentLevel.MinPoint.y,
                        ApplicationContainer.Instance.LevelController.CurrentLevel.MaxPoint.y), this.transform.localPosition.z);
                    MoveTo(posVector, () =>
                    {
                        ApplicationContainer.Instance.EventHolder.OnBombDone();
                        // Every moved element fires OnBombDone once on arrival. Non-bombs become
                        // clickable again; bombs keep IsAvailableForClick false and depend only on
                        // the time delay.
                        if (m_currentType != ElementType.Bomb)
                        {
                            IsAvailableForClick = true;
                        }
                    }, 3, 1.5f);
                }, 3, 1.5f);
            }
        }

        /// <summary>
        /// Called from each Initialize; UnInitEvent removes exactly these five handlers.
        /// </summary>
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActiveEvent += CheckActiveItem;
            ApplicationContainer.Instance.EventHolder.OnItemDeactivateEvent += DeactivateItem;
            ApplicationContainer.Instance.EventHolder.OnBombActiveEvent += BombActiva;
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += Destroy;
            ApplicationContainer.Instance.EventHolder.OnBotClickEvent += OnBotClick;
        }

        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= CheckActiveItem;
            ApplicationContainer.Instance.EventHolder.OnItemDeactivateEvent -= DeactivateItem;
            ApplicationContainer.Instance.EventHolder.OnBombActiveEvent -= BombActiva;
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
            ApplicationContainer.Instance.EventHolder.OnBotClickEvent -= OnBotClick;
        }

        /// <summary>
        /// Unsubscribes before destroying the object, so later broadcasts skip this element. The
        /// extra UnInitEvent in OnDestroy is harmless, because removing a delegate that is not
        /// subscribed does nothing.
        /// </summary>
        private void Destroy()
        {
            UnInitEvent();
            DestroyObject(this.gameObject);
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }
    }
}
