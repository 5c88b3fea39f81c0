/*
 * Drives a hidden-object item made of two sprite halves that the player or a bot must select
 * together. Initialize places and rotates the halves, gives each a polygon collider and subscribes
 * to the shared EventHolder events. A click toggles one half and starts a coroutine that bobs it:
 * vertically for the player, horizontally for the bot. When both halves are selected, the item
 * rotates them upright, slides them to its origin, then drops them below the screen and destroys
 * itself. Another item's activation clears this item's selection, and a bomb on another item
 * scatters the halves until the last move reports back.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    public class HO_Halves : LevelItem
    {
        /// <summary>
        /// Click handlers treat index 1 as m_sprite_1 and any other index as m_sprite_2, while
        /// OnRandomMove maps any index above zero to m_sprite_2.
        /// </summary>
        [SerializeField] private SpriteRenderer m_sprite_1;
        [SerializeField] private SpriteRenderer m_sprite_2;
        /// <summary>
        /// Initialize fills this with the first half, then the second; OnBotClickHalves relies on
        /// that order when it matches a position.
        /// </summary>
        public List<Transform> spriteTransforms = new List<Transform>();
        /// <summary>
        /// Starting directions handed to the oscillation coroutines; each coroutine flips its own
        /// copy, so these fields keep their value of 1.
        /// </summary>
        private int m_direct_1 = 1, m_direct_2 = 1, m_directBot_1 = 1, m_directBot_2 = 1;
        private bool m_isMoveUp_1 = true, m_isMoveUp_2 = true, m_isMoveRight_1 = true, m_isMoveRight_2 = true;
        /// <summary>
        /// m_offsetOscillation is the half-amplitude of the bob around where a half sat when
        /// selected, and m_oscillationSped its speed in units per second; the up/down and
        /// right/left pairs hold the bounds computed at selection.
        /// </summary>
        private float m_offsetOscillation = .25f, m_up_1, m_down_1, m_up_2, m_down_2, m_right_1, m_left_1, m_right_2, m_left_2, m_oscillationSped = 2;
        private bool m_isActive_1, m_isActive_2;
        /// <summary>
        /// Running bob coroutines; every stop path sets the field back to null.
        /// </summary>
        private Coroutine m_oscillation_1, m_oscillation_2;
        private Vector3 m_startPos_1 = Vector3.zero, m_startPos_2 = Vector3.zero;
        /// <summary>
        /// Stays -1 until Initialize supplies the pair key.
        /// </summary>
        private int m_keyInPair = -1;
        private bool m_isPosition_1, m_isPosition_2, m_isRotate_2, m_isRotate_1, m_isMoveng;
        /// <summary>
        /// Duration in seconds of each rotate, merge, drop and bomb-scatter move.
        /// </summary>
        private float m_timeMoveAndRotate = .3f;

        #region public parameters

        public int KeyPair { get { return m_keyInPair; } set { m_keyInPair = value; } }
        public bool IsActive_1 { get { return m_isActive_1; } }
        public bool IsActive_2 { get { return m_isActive_2; } }

        #endregion

        #region public methods

        /// <summary>
        /// Expects one call per item: a second call would add more colliders, append to
        /// spriteTransforms and subscribe the handlers again. Each sprite is assigned before its
        /// collider is added, so the PolygonCollider2D takes its outline from that sprite.
        /// Rotations are set in world space and positions in local space, with the second half 0.1
        /// lower in z.
        /// </summary>
        public void Initialize(Sprite sprite_1, Sprite sprite_2, Vector3 pos_1, Vector3 pos_2, Vector3 rotate_1, Vector3 rotate_2, int keypair)
        {
            m_keyInPair = keypair;
            m_sprite_1.sprite = sprite_1;
            m_sprite_1.gameObject.AddComponent<PolygonCollider2D>();
            m_sprite_2.sprite = sprite_2;
            m_sprite_2.gameObject.AddComponent<PolygonCollider2D>();
            m_currentType = ElementType.HoElement;
            m_sprite_1.transform.localPosition = new Vector3(pos_1.x, pos_1.y, 0);
            m_sprite_2.transform.localPosition = new Vector3(pos_2.x, pos_2.y, -0.1f);
            m_sprite_1.transform.rotation = Quaternion.Euler(rotate_1);
            m_sprite_2.transform.rotation = Quaternion.Euler(rotate_2);
            spriteTransforms.Add(m_sprite_1.transform);
            spriteTransforms.Add(m_sprite_2.transform);
            InitEvents();
        }

        /// <summary>
        /// Returns the world-space x and y of the first half, then the second, dropping z.
        /// </summary>
        public List<Vector2> GetHintPos()
        {
            var result = new List<Vector2>();
            result.Add(new Vector2(m_sprite_1.transform.position.x, m_sprite_1.transform.position.y));
            result.Add(new Vector2(m_sprite_2.transform.position.x, m_sprite_2.transform.position.y));
            return result;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Must stay in step with UnInitEvent, which Destroy calls to remove exactly these five
        /// handlers.
        /// </summary>
        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += CheckActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivateEvent += DeactivateItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombActiveEvent += BombActiva;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickHalvesEvent += OnBotClickHalves;
        }

        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= CheckActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivateEvent -= DeactivateItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombActiveEvent -= BombActiva;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickHalvesEvent -= OnBotClickHalves;
        }

        public void OnClick()
        {
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so one of activate_1 to
        /// activate_3 plays; index is not used.
        /// </summary>
        public void OnMouseDown(int index)
        {            
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4));
        }

        /// <summary>
        /// Picks a random point inside the ScrenMinPoint–ScrenMaxPoint box, keeps the half's z and
        /// slides there over MoveTo's default one second. The coroutine is kept in m_move so
        /// BombActiva can stop it.
        /// </summary>
        public void OnRandomMove(int index, Action onFinish)
        {
            Transform tr = index > 0 ? m_sprite_2.transform : m_sprite_1.transform;
            var endPos = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y), tr.localPosition.z);
            m_move = MoveTo(tr, endPos, onFinish);
        }

        /// <summary>
        /// Ignored while the bot holds this item or it is not clickable. Each accepted call toggles
        /// one half: selecting starts the vertical bob, and deselecting stops it wherever the half
        /// is. OnItemActive is raised afterwards in either case.
        /// </summary>
        public void OnMouseUp(int index)
        {
            if (!IsActiveByBot && IsAvailableForClick)
            {
                IsTargetedByBot = false;
                if (index == 1)
                {
                    m_isActive_1 = !m_isActive_1;
                    //active
                    if (m_isActive_1) // set active
                    {
                        // Example: a half at local y 1.0 bobs between 0.75 and 1.25, overshooting
                        // each bound by at most one frame's step.
                        m_up_1 = m_sprite_1.transform.localPosition.y + m_offsetOscillation;
                        m_down_1 = m_sprite_1.transform.localPosition.y - m_offsetOscillation;
                        m_startPos_1 = m_sprite_1.transform.localPosition;
                        m_oscillation_1 = StartCoroutine(Oscillation(m_sprite_1.transform, m_up_1, m_down_1, m_direct_1, m_isMoveUp_1));
                    }
                    else if (m_oscillation_1 != null)
                    {
                        StopCoroutine(m_oscillation_1);
                        m_oscillation_1 = null;
                    }
                }
                else
                {
                    m_isActive_2 = !m_isActive_2;
                    if (m_isActive_2)
                    {
                        m_up_2 = m_sprite_2.transform.localPosition.y + m_offsetOscillation;
                        m_down_2 = m_sprite_2.transform.localPosition.y - m_offsetOscillation;
                        m_startPos_2 = m_sprite_2.transform.localPosition; ;
                        m_oscillation_2 = StartCoroutine(Oscillation(m_sprite_2.transform, m_up_2, m_down_2, m_direct_2, m_isMoveUp_2));
                    }
                    else if (m_oscillation_2 != null)
                    {
                        StopCoroutine(m_oscillation_2);
                        m_oscillation_2 = null;
                    }

                }
                // Both halves are selected: the item is pulled 20 units lower in z and marked
                // active. The bobs are stopped first so they stop shifting y while MoveTo runs.
                if (m_isActive_1 && m_isActive_2)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 20f);
                    IsActive = true;
                    if (m_oscillation_1 != null)
                        StopCoroutine(m_oscillation_1);
                    m_oscillation_1 = null;
                    if (m_oscillation_2 != null)
                        StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                    // Each half rotates upright and, at the same time, drops 5 in z and slides to
                    // the item's local origin over 0.3 s.
                    RotateTo(m_sprite_1.transform, Vector3.zero, m_timeMoveAndRotate, () =>
                    {
                        m_isRotate_1 = true;
                    });
                    m_sprite_1.transform.localPosition = new Vector3(m_sprite_1.transform.localPosition.x, m_sprite_1.transform.localPosition.y, m_sprite_1.transform.localPosition.z - 5f);
                    // The half that arrives second sees both position flags set and launches the
                    // drop; the first arrival only records its flag. The drop target is 3 below
                    // ScrenMinPoint.y, so a minimum of -5 gives -8. Each half's drop ends by
                    // calling Destroy.
                    MoveTo(m_sprite_1.transform, new Vector3(0, 0, m_sprite_1.transform.localPosition.z), () =>
                    {
                        m_isPosition_1 = true;
                        if (m_isPosition_1 && m_isPosition_2)
                        {
                            m_isMoveng = true;
                            MoveTo(m_sprite_1.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_1.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                            MoveTo(m_sprite_2.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_2.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                        }
                    }, m_timeMoveAndRotate);
                    // Mirrors the first half's sequence; the check in its move callback starts the
                    // drop when this half arrives later.
                    RotateTo(m_sprite_2.transform, Vector3.zero, m_timeMoveAndRotate, () =>
                    {
                        m_isRotate_2 = true;
                    });
                    m_sprite_2.transform.localPosition = new Vector3(m_sprite_2.transform.localPosition.x, m_sprite_2.transform.localPosition.y, m_sprite_2.transform.localPosition.z - 5f);
                    MoveTo(m_sprite_2.transform, new Vector3(0, 0, m_sprite_2.transform.localPosition.z), () =>
                    {
                        m_isPosition_2 = true;
                        if (m_isPosition_1 && m_isPosition_2)
                        {
                            m_isMoveng = true;
                            MoveTo(m_sprite_1.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_1.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                            MoveTo(m_sprite_2.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_2.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                        }
                    }, m_timeMoveAndRotate);
                }
                // Broadcast on every accepted click, including a deselect. This item's own
                // CheckActiveItem skips it because the sender is itself.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActive(this);
            }
        }

        /// <summary>
        /// Clears the active and bot flags and stops both bobs, leaving the halves where the bob
        /// left them. m_isActive_1 and m_isActive_2 keep their values, so the next click on a half
        /// toggles from that state.
        /// </summary>
        private void DeactivateItem()
        {
            IsActive = false;
            IsActiveByBot = false;
            IsActiveByBotCard = false;
            if (m_oscillation_1 != null)
            {
                StopCoroutine(m_oscillation_1);
                m_oscillation_1 = null;
            }
            if (m_oscillation_2 != null)
            {
                StopCoroutine(m_oscillation_2);
                m_oscillation_2 = null;
            }
        }

        /// <summary>
        /// Bot counterpart of OnMouseUp. The world position must equal a half's position under
        /// Vector3 ==, which allows only a tiny tolerance: spriteTransforms[0] gives index 1 and
        /// [1] gives 2. Any other position returns early with no event. Selection bobs along x, and
        /// there is no IsActiveByBot/IsAvailableForClick guard.
        /// </summary>
        private void OnBotClickHalves(Vector3 position)
        {
            int index;
            if (spriteTransforms[0].position == position)
                index = 1;
            else if (spriteTransforms[1].position == position)
                index = 2;
            else return;
            if (index == 1)
            {
                m_isActive_1 = !m_isActive_1;
                //active
                if (m_isActive_1) // set active
                {
                    // Bounds are ±0.25 around the current x, so x 2.0 bobs between 1.75 and 2.25.
                    m_right_1 = m_sprite_1.transform.localPosition.x + m_offsetOscillation;
                    m_left_1 = m_sprite_1.transform.localPosition.x - m_offsetOscillation;
                    m_startPos_1 = m_sprite_1.transform.localPosition;
                    m_oscillation_1 = StartCoroutine(OscillationBot(m_sprite_1.transform, m_right_1, m_left_1, m_directBot_1, m_isMoveRight_1));
                }
                else if (m_oscillation_1 != null)
                {
                    StopCoroutine(m_oscillation_1);
                    m_oscillation_1 = null;
                }
            }
            else
            {
                m_isActive_2 = !m_isActive_2;
                if (m_isActive_2)
                {
                    m_right_2 = m_sprite_2.transform.localPosition.x + m_offsetOscillation;
                    m_left_2 = m_sprite_2.transform.localPosition.x - m_offsetOscillation;
                    m_startPos_2 = m_sprite_2.transform.localPosition;
                    m_oscillation_2 = StartCoroutine(OscillationBot(m_sprite_2.transform, m_right_2, m_left_2, m_directBot_2, m_isMoveRight_2));
                }
                else if (m_oscillation_2 != null)
                {
                    StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                }

            }
            // Same merge-and-drop sequence as the player path, but it also sets m_isMatchItem,
            // which makes BombActiva leave these halves alone. It writes m_isActive directly
            // rather than through IsActive.
            if (m_isActive_1 && m_isActive_2)
            {
                m_isMatchItem = true;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 20f);
                m_isActive = true;
                if (m_oscillation_1 != null)
                {
                    StopCoroutine(m_oscillation_1);
                    m_oscillation_1 = null;
                }
                if (m_oscillation_2 != null)
                {
                    StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                }
                RotateTo(m_sprite_1.transform, Vector3.zero, m_timeMoveAndRotate, () =>
                {
                    m_isRotate_1 = true;
                });
                m_sprite_1.transform.localPosition = new Vector3(m_sprite_1.transform.localPosition.x, m_sprite_1.transform.localPosition.y, m_sprite_1.transform.localPosition.z - 5f);
                MoveTo(m_sprite_1.transform, new Vector3(0, 0, m_sprite_1.transform.localPosition.z), () =>
                {
                    m_isPosition_1 = true;
                    if (m_isPosition_1 && m_isPosition_2)
                    {
                        m_isMoveng = true;
                        MoveTo(m_sprite_1.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_1.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                        MoveTo(m_sprite_2.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_2.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                    }
                }, m_timeMoveAndRotate);
                RotateTo(m_sprite_2.transform, Vector3.zero, m_timeMoveAndRotate, () =>
                {
                    m_isRotate_2 = true;
                });
                m_sprite_2.transform.localPosition = new Vector3(m_sprite_2.transform.localPosition.x, m_sprite_2.transform.localPosition.y, m_sprite_2.transform.localPosition.z - 5f);
                MoveTo(m_sprite_2.transform, new Vector3(0, 0, m_sprite_2.transform.localPosition.z), () =>
                {
                    m_isPosition_2 = true;
                    if (m_isPosition_1 && m_isPosition_2)
                    {
                        m_isMoveng = true;
                        MoveTo(m_sprite_1.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_1.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                        MoveTo(m_sprite_2.transform, new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3, m_sprite_2.transform.localPosition.z), () => Destroy(), m_timeMoveAndRotate);
                    }
                }, m_timeMoveAndRotate);
            }
            // Reached only when a half matched.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActive(this);
        }

        /// <summary>
        /// Speed is distance divided by time, so the move lasts about time seconds at any distance:
        /// 3 units over 0.3 s gives 10 units per second. The half's collider stays disabled until
        /// Move arrives, so a moving half takes no clicks; this needs the PolygonCollider2D that
        /// Initialize adds.
        /// </summary>
        private Coroutine MoveTo(Transform obj, Vector3 endPos, Action onFinish = null, float time = 1f)
        {
            obj.GetComponent<PolygonCollider2D>().enabled = false;
            float step = Vector3.Distance(obj.transform.localPosition, endPos) / time;
            return StartCoroutine(Move(obj, endPos, onFinish, step, 1));
        }

        private void RotateTo(Transform obj, Vector3 angle, float time, Action onFinish = null)
        {
            StartCoroutine(Rotate(obj, angle, time, onFinish));
        }

        /// <summary>
        /// Passes factor -1, so Fade lowers alpha until it reaches zero and then calls onFinish.
        /// </summary>
        public void FadeIn(SpriteRenderer sprite, float time, Action onFinish)
        {
            StartCoroutine(Fade(sprite, -1, time, onFinish));
        }

        /// <summary>
        /// MoveTo passes force 1, so moveSped stays constant. MoveTowards never overshoots, so the
        /// exact equality check is eventually met. At that point the collider is re-enabled and
        /// onFinish runs once, before that frame's yield.
        /// </summary>
        private IEnumerator Move(Transform obj, Vector3 endPos, Action onFinish, float moveSped, float force)
        {
            bool move = true;
            while (move)
            {
                moveSped = moveSped * force;
                obj.localPosition = Vector3.MoveTowards(obj.localPosition, endPos, Time.deltaTime * moveSped);
                if (obj.localPosition == endPos)
                {
                    move = false;
                    obj.GetComponent<PolygonCollider2D>().enabled = true;
                    if (onFinish != null)
                        onFinish();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Degrees per second come from the distance between the Euler angle vectors divided by
        /// time. eulerAngles lie in 0–360, so a half at -30° about z reads as 330 and gets 1100°/s
        /// for 0.3 s. RotateTowards turns only the shortest 30°, so that rotation ends well before
        /// time.
        /// </summary>
        private IEnumerator Rotate(Transform obj, Vector3 angle, float time, Action onFinish)
        {
            bool isRotate = true;
            float distance = Vector3.Distance(obj.rotation.eulerAngles, angle);
            float step = distance / time;
            while (isRotate)
            {
                obj.rotation = Quaternion.RotateTowards(obj.rotation, Quaternion.Euler(angle), step * Time.deltaTime);
                if (obj.rotation == Quaternion.Euler(angle))
                {
                    isRotate = false;
                    if (onFinish != null)
                        onFinish();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Runs until StopCoroutine, with direct and ismove as local copies. Moving up past up
        /// reverses the half downward, and moving down past down reverses it upward. At
        /// m_oscillationSped units per second, a full cycle covers about 1 unit and takes about
        /// half a second.
        /// </summary>
        private IEnumerator Oscillation(Transform objTransform, float up, float down, int direct, bool ismove)
        {
            while (true)
            {
                if (objTransform.localPosition.y > up && ismove)
                {
                    direct *= -1;
                    ismove = false;
                }
                if (objTransform.localPosition.y < down && !ismove)
                {
                    direct *= -1;
                    ismove = true;
                }
                objTransform.localPosition = new Vector3(objTransform.localPosition.x, objTransform.localPosition.y + direct * Time.deltaTime * m_oscillationSped, objTransform.localPosition.z);
                yield return null;
            }
        }

        /// <summary>
        /// Horizontal twin of Oscillation for bot selections: right acts as up and left as down.
        /// </summary>
        private IEnumerator OscillationBot(Transform objTransform, float right, float left, int direct, bool ismove)
        {
            while (true)
            {
                if (objTransform.localPosition.x > right && ismove)
                {
                    direct *= -1;
                    ismove = false;
                }
                if (objTransform.localPosition.x < left && !ismove)
                {
                    direct *= -1;
                    ismove = true;
                }
                objTransform.localPosition = new Vector3(objTransform.localPosition.x + direct * Time.deltaTime * m_oscillationSped, objTransform.localPosition.y, objTransform.localPosition.z);
                yield return null;
            }
        }

        /// <summary>
        /// When another item activates and neither it nor this item is bot-held, both of this
        /// item's selected halves are deselected and their bobs stopped in place. Bot activity on
        /// either side keeps the selection.
        /// </summary>
        private void CheckActiveItem(LevelItem item)
        {
            if (item != this)
            {
                if (m_isActive_1 && !item.IsActiveByBot && !IsActiveByBot)
                {
                    if (m_oscillation_1 != null)
                    {
                        StopCoroutine(m_oscillation_1);
                    }
                    m_isActive_1 = false;
                    m_oscillation_1 = null;
                }
                if (m_isActive_2 && !item.IsActiveByBot && !IsActiveByBot)
                {
                    if (m_oscillation_2 != null)
                    {
                        StopCoroutine(m_oscillation_2);
                    }
                    m_isActive_2 = false;
                    m_oscillation_2 = null;
                }
            }
        }

        /// <summary>
        /// Rate is current alpha over time, or 1/time when alpha is 0, so fading from 0.8 over 2 s
        /// runs at 0.4 per second. The loop ends once alpha leaves the open range (0, 1); with
        /// factor -1 and alpha already 0, it ends after the first frame.
        /// </summary>
        private IEnumerator Fade(SpriteRenderer sprite, int factor, float time, Action onFinish)
        {
            float spead = sprite.color.a > 0 ? sprite.color.a / time : 1 / time;
            var isWork = true;
            while (isWork)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a + factor * spead * Time.deltaTime);
                if (sprite.color.a <= 0 || sprite.color.a >= 1)
                {
                    isWork = false;
                    if (onFinish != null)
                        onFinish();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Unsubscribes first so the EventHolder no longer calls into this object; DestroyObject
        /// takes effect at the end of the frame.
        /// </summary>
        private void Destroy()
        {
            UnInitEvent();
            if(gameObject != null)
                DestroyObject(gameObject);
        }

        /// <summary>
        /// Reacts to a bomb on another item: this item turns unclickable and stops its bobs. Unless
        /// the bot path already matched it, any OnRandomMove motion stops and each half flies in
        /// 0.3 s to the bomb item's local x,y at this item's z, then on to a random screen point.
        /// Only the second half's final arrival raises OnBombDone and makes the item clickable
        /// again; half selections are left unchanged.
        /// </summary>
        private void BombActiva(LevelItem item)
        {
            if (item != this && item != null)
            {
                IsAvailableForClick = false;
                if(item == null)
                    Debug.Log("Item null");
                if(this == null)
                    Debug.Log("This Null");
                if(m_oscillation_1 != null)
                {
                    StopCoroutine(m_oscillation_1);
                    m_oscillation_1 = null;
                }
                if(m_oscillation_2 != null)
                {
                    StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                }
                // A matched pair keeps its merge course and stays unclickable.
                if (m_isMatchItem) return;
                if(m_move != null)
                    StopCoroutine(m_move);
                MoveTo(m_sprite_1.transform, new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, transform.localPosition.z), () =>
                {
                    var endPos = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y), transform.localPosition.z);
                    MoveTo(m_sprite_1.transform, endPos, () => { }, m_timeMoveAndRotate);
                }, m_timeMoveAndRotate);
                MoveTo(m_sprite_2.transform, new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, transform.localPosition.z), () =>
                {
                    var endPos = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y), transform.localPosition.z);
                    MoveTo(m_sprite_2.transform, endPos, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDone();
                        IsAvailableForClick = true;
                    }, m_timeMoveAndRotate);
                }, m_timeMoveAndRotate);
            }
        }
        #endregion
    }
}
