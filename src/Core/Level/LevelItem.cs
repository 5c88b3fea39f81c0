/*
 * A Unity component for a sprite-based level object. It holds the renderer, the element type and a
 * set of flags that other code reads and writes, and it runs timed moves, rotations, fades, scales
 * and mouse dragging as coroutines. An Initialize overload sets the sprite and type, adds a
 * collider and picks the drag margins from the screen aspect ratio. OnMouseDown starts Drag and
 * OnMouseUp stops it. Each move turns off its collider at the start and turns it back on at the
 * end, except the local match-three move, which leaves colliders alone. Coroutine handles are kept
 * in fields so the Stop methods can cancel them.
 */
using System.Collections;
using Assets.Scripts.System.Application;
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class LevelItem : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// The renderer that the sprite, alpha, sorting order and colliders all go through;
        /// colliders are added to its GameObject, not to this component's own. It must be assigned
        /// before Initialize or any tween runs.
        /// </summary>
        [SerializeField]
        public SpriteRenderer m_spriteRenderer;

        /// <summary>
        /// Handle of the Drag coroutine. OnMouseUp stops it but never sets it back to null, so once
        /// any drag has started, every later release plays the put sound.
        /// </summary>
        protected Coroutine m_currentCorutine;

        /// <summary>
        /// Each FadeOut, FadeIn or FadeInTo call replaces this handle without stopping the fade
        /// that was already running, so StopFade can only cancel the newest one.
        /// </summary>
        private Coroutine m_fadeCoroutine;

        /// <summary>
        /// Replaced by each ScaleTo call in the same way, and read only by StopScale.
        /// </summary>
        private Coroutine m_scaleCoroutine;
        #endregion

        #region Properties
        public SpriteRenderer SpriteRenderer
        {
            get
            {
                return m_spriteRenderer;
            }
        }
        #endregion

        protected bool m_isActive = false;

        /// <summary>
        /// Local position minus the pointer's world point, taken at press time. Drag adds it back
        /// each frame so the item keeps the point where it was grabbed instead of snapping its
        /// centre to the cursor.
        /// </summary>
        private Vector3 m_offsetMousePos = Vector3.zero;

        private bool m_isActiveByBot = false;
        private bool m_isActiveByBotCard = false;

        private bool m_isAvailableForBot = false;
        private bool m_isTargetedByBot = false;

        private bool m_isHinted = false;

        /// <summary>
        /// Margins by which a drag may go past the screen bounds. Only the ElementType Initialize
        /// overloads set them, so other setups drag with no margin.
        /// </summary>
        private float m_offSetX = 0;
        private float m_offSetY = 0;

        /// <summary>
        /// Both are reset to 0 by the ElementType Initialize overloads and are not assigned
        /// anywhere else here.
        /// </summary>
        private float m_width;
        private float m_height;

        protected ElementType m_currentType;

        protected bool m_isDruggable;

        protected bool m_isMove;

        private bool m_isAvailableForPlayer = true;

        private bool m_isAvailableForClick = true;

        private bool m_isBlockedBySiluet = false;

        /// <summary>
        /// Handles of the world-space and local-space match-three moves; only the local one can be
        /// stopped, through StopMoveToMatchThree.
        /// </summary>
        protected Coroutine m_moveMatchTree;
        protected Coroutine m_moveMatchTreeLocal;
        protected Coroutine m_move;

        /// <summary>
        /// Recorded on every press, even when the item is not draggable.
        /// </summary>
        protected Vector3 m_startPos = Vector3.zero;

        protected bool m_isMatchItem;

        private Collider2D m_currentCollider;

        [SerializeField]
        protected BoxType m_boxType = BoxType.none;

        #region Properties
        public float Width
        {
            get
            {
                return m_width;
            }
        }

        public float Height
        {
            get
            {
                return m_height;
            }
        }

        public ElementType CurrentType
        {
            get
            {
                return m_currentType;
            }
        }

        public bool IsActive
        {
            get
            {
                return m_isActive;
            }
            protected set
            {
                m_isActive = value;
            }
        }

        public bool IsActiveByBot
        {
            get
            {
                return m_isActiveByBot;
            }
            set
            {
                m_isActiveByBot = value;
            }
        }

        public bool IsActiveByBotCard
        {
            get
            {
                return m_isActiveByBotCard;
            }
            set
            {
                m_isActiveByBotCard = value;
            }
        }

        public bool IsAvailableForPlayer
        {
            get
            {
                return m_isAvailableForPlayer;
            }
            set
            {
                m_isAvailableForPlayer = value;
            }
        }

        public bool IsAvailableForBot
        {
            get
            {
                return m_isAvailableForBot;
            }
            set
            {
                m_isAvailableForBot = value;
            }
        }

        public bool IsAvailableForClick
        {
            get
            {
                return m_isAvailableForClick;
            }
            set
            {
                m_isAvailableForClick = value;
            }
        }

        public bool IsBlockedBySiluet
        {
            get
            {
                return m_isBlockedBySiluet;
            }
            set
            {
                m_isBlockedBySiluet = value;
            }
        }

        public bool IsTargetedByBot
        {
            get
            {
                return m_isTargetedByBot;
            }
            set
            {
                m_isTargetedByBot = value;
            }
        }

        /// <summary>
        /// Setting true starts a 15-second timer that clears the flag. If it is set true again
        /// while a timer runs, the earlier timer still clears it, so it can turn false sooner than
        /// 15 s after the latest set.
        /// </summary>
        public bool IsHinted
        {
            get
            {
                return m_isHinted;
            }
            set
            {
                m_isHinted = value;

                if (value)
                {
                    StartCoroutine(WaitAfterHint(15));
                }
            }
        }

        public BoxType BoxType
        {
            get
            {
                return m_boxType;
            }
        }



        #endregion

        /// <summary>
        /// A ratio below 1.5 (4:3 is 1.33) gives a horizontal drag margin of 2 units; wider screens
        /// (16:9 is 1.78) get 1. Both get a vertical margin of 1. This overload adds a
        /// PolygonCollider2D, which the speed-based MoveTo overload requires. Because C# prefers
        /// the overload without an optional argument, a call with only a sprite and a type binds to
        /// the next overload instead.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, bool isDrugble = false)
        {
            if (ApplicationContainer.Instance.AspectRatio < 1.5f)
            {
                m_offSetX = 2f;
                m_offSetY = 1f;
            }
            else
            {
                m_offSetX = 1f;
                m_offSetY = 1f;
            }

            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
            m_currentCollider = m_spriteRenderer.gameObject.AddComponent<PolygonCollider2D>();

            m_width = 0;
            m_height = 0;

            m_isDruggable = isDrugble;
        }

        /// <summary>
        /// Same margins as the draggable overload, but it adds a BoxCollider2D, which
        /// MoveToMatchThree and SwitchBoxCollider look for, and it always leaves the item
        /// non-draggable.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType)
        {
            if (ApplicationContainer.Instance.AspectRatio < 1.5f)
            {
                m_offSetX = 2f;
                m_offSetY = 1f;
            }
            else
            {
                m_offSetX = 1f;
                m_offSetY = 1f;
            }

            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
            m_currentCollider = m_spriteRenderer.gameObject.AddComponent<BoxCollider2D>();

            m_width = 0;
            m_height = 0;

            m_isDruggable = false;
        }

        public void ChangeSprite(Sprite sprite)
        {
            m_spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// Sets only the sprite and a box collider; the type, margins and draggable flag keep their
        /// current values.
        /// </summary>
        public virtual void Initialize(Sprite sprite)
        {
            m_spriteRenderer.sprite = sprite;
            m_spriteRenderer.gameObject.AddComponent<BoxCollider2D>();
        }

        /// <summary>
        /// In this base class only the sprite is applied; the type and color arguments have no
        /// effect here.
        /// </summary>
        public virtual void Initialize(Sprite sprite, PepletsType elementType, Color32 color)
        {
            m_spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// Forwards to the draggable overload, which adds a polygon collider; m_boxType keeps its
        /// current value.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble,  bool isStaying)
        {
            Initialize(sprite, elementType, isDrugble);
        }

        /// <summary>
        /// Stores the box type first, then takes the draggable path, which adds a polygon collider.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble = false)
        {
            this.m_boxType = boxType;
            Initialize(sprite, elementType, isDrugble);
        }

        /// <summary>
        /// Sets the sprite and type without adding a collider or setting drag margins.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, Color32 color)
        {
            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
        }

        public virtual void OnClick()
        {

        }

        /// <summary>
        /// Drag only starts for items initialised as draggable. Example: the item is at (2, 1) and
        /// the pointer is at (2.5, 0.5), so the offset is (-0.5, 0.5) and the item keeps that
        /// distance from the cursor.
        /// </summary>
        public virtual void OnMouseDown()
        {
        
            m_startPos = transform.localPosition;

            if (!m_isDruggable)
            {
                return;
            }

            ApplicationContainer.Instance.AudioController.PlaySound("ho/heap_pick");
            m_isMove = true;
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_offsetMousePos = new Vector3(transform.localPosition.x - mousePos.x, transform.localPosition.y - mousePos.y, 0);
            m_currentCorutine = StartCoroutine(Drag());
        }

        /// <summary>
        /// Clearing m_isMove ends Drag's loop; StopCoroutine also stops it at once, before its next
        /// frame runs.
        /// </summary>
        public virtual void OnMouseUp()
        {
            m_isMove = false;
            if (m_currentCorutine != null)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("ho/heap_put");
                StopCoroutine(m_currentCorutine);
            }
        }

        /// <summary>
        /// Requires a PolygonCollider2D on the renderer's object, because the result of
        /// GetComponent is used without a null check. Move turns a collider back on when it
        /// arrives. An earlier move stored in m_move is replaced here but not stopped.
        /// </summary>
        public virtual void MoveTo(Vector3 endPos, Action onFinish = null, float moveSpeed = 2, float force = 1)
        {
            m_spriteRenderer.GetComponent<PolygonCollider2D>().enabled = false;
            m_move = StartCoroutine(Move(endPos, onFinish, moveSpeed, force));
        }

        /// <summary>
        /// Converts a duration into a constant speed because force is 1. Example: a distance of 4
        /// with time 2 gives 2 units per second and arrives after about 2 s.
        /// </summary>
        public virtual void MoveTo(Vector3 endPos, Action onFinish = null, float time = 1)
        {
            m_spriteRenderer.GetComponent<Collider2D>().enabled = false;

            float speed = Vector3.Distance(transform.localPosition, endPos) / time;
            m_move = StartCoroutine(Move(endPos, onFinish, speed, 1));
        }

        /// <summary>
        /// The callback runs only if a move was running. The collider that MoveTo turned off stays
        /// off after this stop.
        /// </summary>
        public virtual void StopMove(Action onAction)
        {
            if (m_move != null)
            {
                StopCoroutine(m_move);
                m_move = null;

                if (onAction != null)
                {
                    onAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Turns off the box collider only if one exists, so items with a polygon collider stay
        /// clickable during this move.
        /// </summary>
        public virtual void MoveToMatchThree(Vector3 endPos, Action onGetHalf = null, Action<float> onFinish = null, float moveSpeed = 2, float force = 1)
        {
            BoxCollider2D collider = m_spriteRenderer.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                collider.enabled = false;
            }

            m_moveMatchTree = StartCoroutine(MoveMatchThree(endPos, onGetHalf, onFinish, moveSpeed, force));
        }


        public virtual void StopMoveToMatchThree()
        {
            if (m_moveMatchTreeLocal != null)
            {
                StopCoroutine(m_moveMatchTreeLocal);
                m_moveMatchTreeLocal = null;
            }
        }

        public virtual void MoveToMatchThreeLocal(Vector3 endPos, Action onGetHalf = null, Action<float> onFinish = null, float moveSpeed = 2, float force = 1)
        {
            m_moveMatchTreeLocal = StartCoroutine(MoveMatchThreeLocal(endPos, onGetHalf, onFinish, moveSpeed, force));
        }


        /// <summary>
        /// RotateBy adds to the current local Euler angles. Example: a local z of 30 plus (0, 0,
        /// 60) gives a target z of 90.
        /// </summary>
        public void RotateTo(Vector3 angle, float time, Action onFinish = null)
        {
            StartCoroutine(Rotate(angle, time, onFinish));
        }

        public void RotateBy(Vector3 angle, float time, Action onFinish = null)
        {
            Vector3 rotateTo = transform.localRotation.eulerAngles + angle;
            StartCoroutine(Rotate(rotateTo, time, onFinish));
        }

        /// <summary>
        /// A factor of +1 raises alpha until it reaches 1; FadeIn's -1 lowers it to 0, and FadeInTo
        /// lowers it until alpha is at or below coef.
        /// </summary>
        public void FadeOut(float time, Action onFinish)
        {
            m_fadeCoroutine = StartCoroutine(Fade(1, time, onFinish));
        }

        public void FadeIn(float time, Action onFinish)
        {
            m_fadeCoroutine = StartCoroutine(Fade(-1, time, onFinish));
        }

        public void FadeInTo(float time, Action onFinish, float coef)
        {
            m_fadeCoroutine = StartCoroutine(Fade(-1, time,onFinish, coef));
        }

        public void ScaleTo(Vector2 scale, float time, Action onFinish = null)
        {
            m_scaleCoroutine = StartCoroutine(Scale(scale, time, onFinish));
        }

        public void SetLayerIndex(int index)
        {
            m_spriteRenderer.sortingOrder = index;
        }

        /// <summary>
        /// Each frame the item follows the pointer plus the grab offset, clamped per axis to the
        /// screen bounds widened by the margins, and its z is kept. Example: ScrenMinPoint.x is -5
        /// and m_offSetX is 2, so x never goes below -7.
        /// </summary>
        private IEnumerator Drag()
        {

            while (m_isMove)
            {

                Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                Vector3 pos = new Vector3(mousePos.x, mousePos.y, this.transform.localPosition.z) + m_offsetMousePos;

                if (pos.x < ApplicationContainer.Instance.ScrenMinPoint.x - m_offSetX)
                {
                    pos = new Vector3(ApplicationContainer.Instance.ScrenMinPoint.x - m_offSetX, pos.y, this.transform.localPosition.z);
                }
                if (pos.x > ApplicationContainer.Instance.ScrenMaxPoint.x + m_offSetX)
                {
                    pos = new Vector3(ApplicationContainer.Instance.ScrenMaxPoint.x + m_offSetX, pos.y, this.transform.localPosition.z);

                }
                if (pos.y < ApplicationContainer.Instance.ScrenMinPoint.y - m_offSetY)
                {
                    pos = new Vector3(pos.x, ApplicationContainer.Instance.ScrenMinPoint.y - m_offSetY, this.transform.localPosition.z);
                }
                if (pos.y > ApplicationContainer.Instance.ScrenMaxPoint.y + m_offSetY)
                {
                    pos = new Vector3(pos.x, ApplicationContainer.Instance.ScrenMaxPoint.y + m_offSetY, this.transform.localPosition.z);
                }

                this.transform.localPosition = pos;

                yield return null;
            }
        }

        /// <summary>
        /// Speed is multiplied by force every frame, so any force other than 1 compounds. Example:
        /// force 1.1 for 10 frames multiplies speed by about 2.59. MoveTowards returns exactly
        /// endPos once it is within one step, so the equality check does end the loop. On arrival
        /// it turns on the first Collider2D found and calls onFinish.
        /// </summary>
        private IEnumerator Move(Vector3 endPos, Action onFinish, float moveSpeed, float force)
        {
            bool move = true;
            while (move)
            {

                moveSpeed *= force;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSpeed);

                if (transform.localPosition == endPos)
                {
                    move = false;
                    m_spriteRenderer.GetComponent<Collider2D>().enabled = true;

                    if (onFinish != null)
                    {
                        onFinish.Invoke();
                    }

                }

                yield return null;
            }
        }

        /// <summary>
        /// Acceleration stops once speed reaches 10, but the last multiply can overshoot it: 9 ×
        /// 1.5 gives 13.5, which then stays fixed. onGetHalf fires once, after a fixed 0.5 world
        /// units of travel rather than half the path, so it never fires on shorter paths. onFinish
        /// receives the final speed so a caller can chain the next move at that speed, and it runs
        /// one frame after arrival.
        /// </summary>
        private IEnumerator MoveMatchThree(Vector3 endPos, Action onGetHalf, Action<float> onFinish, float moveSpeed, float force)
        {
            bool move = true;
            bool haveHalfDist = false;
            Vector3 startPos = transform.position;
            while (move)
            {
                if (moveSpeed < 10)
                {
                    moveSpeed *= force;
                }

                transform.position = Vector3.MoveTowards(transform.position, endPos, Time.deltaTime * moveSpeed);

                if (!haveHalfDist)
                {
                    float dictance = Vector3.Distance(transform.position, startPos);
                    if (dictance >= 0.5f)
                    {
                        haveHalfDist = true;
                        if (onGetHalf != null)
                        {
                            onGetHalf.Invoke();
                        }
                    }
                }

                if (transform.position == endPos)
                {
                    move = false;

                    BoxCollider2D collider = m_spriteRenderer.GetComponent<BoxCollider2D>();
                    if (collider != null)
                    {
                        collider.enabled = true;
                    }
                }

                yield return null;
            }

            if (transform.position == endPos)
            {
                move = false;

                BoxCollider2D collider = m_spriteRenderer.GetComponent<BoxCollider2D>();
                if (collider != null)
                {
                    collider.enabled = true;
                }

                if (onFinish != null)
                {
                    onFinish.Invoke(moveSpeed);
                }
            }


        }

        /// <summary>
        /// Same timing as the world-space version but in the parent's space, and it never touches
        /// colliders.
        /// </summary>
        private IEnumerator MoveMatchThreeLocal(Vector3 endPos, Action onGetHalf, Action<float> onFinish, float moveSpeed, float force)
        {
            bool move = true;
            bool haveHalfDist = false;
            Vector3 startPos = transform.localPosition;
            while (move)
            {
                if (moveSpeed < 10)
                {
                    moveSpeed *= force;
                }

                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSpeed);

                if (!haveHalfDist)
                {
                    float dictance = Vector3.Distance(transform.localPosition, startPos);
                    if (dictance >= 0.5f)
                    {
                        haveHalfDist = true;
                        if (onGetHalf != null)
                        {
                            onGetHalf.Invoke();
                        }
                    }
                }

                if (transform.localPosition == endPos)
                {
                    move = false;
                }

                yield return null;
            }

            if (transform.localPosition == endPos)
            {
                move = false;

                if (onFinish != null)
                {
                    onFinish.Invoke(moveSpeed);
                }
            }
        }

        /// <summary>
        /// Angular speed is the Euler-vector distance divided by time. Example: turning from (0, 0,
        /// 0) to (0, 0, 90) over 2 s gives 45 degrees per second. This compares world rotation, not
        /// local rotation.
        /// </summary>
        private IEnumerator Rotate(Vector3 angle, float time, Action onFinish)
        {
            bool isRotate = true;
            float distance = Vector3.Distance(transform.rotation.eulerAngles, angle);
            float step = distance / time;
            while (isRotate)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(angle), step * Time.deltaTime);

                if (transform.rotation == Quaternion.Euler(angle))
                {
                    isRotate = false;

                    if (onFinish != null)
                    {
                        onFinish.Invoke();
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Speed is the current alpha divided by time, or 1/time when alpha is 0. Example: alpha
        /// 0.5 with time 1 gives 0.5 per second, so the fade reaches 0 or 1 in about 1 s. Only
        /// values above 1 are clamped, so a downward fade can end slightly below coef. If coef is
        /// already at or above the current alpha, FadeInTo ends after one frame.
        /// </summary>
        private IEnumerator Fade(int factor, float time, Action onFinish, float coef = 0)
        {
            float spead = m_spriteRenderer.color.a > 0 ? m_spriteRenderer.color.a / time : 1 / time;
            bool isWork = true;
           
            while (isWork)
            {
                m_spriteRenderer.color = new Color(m_spriteRenderer.color.r, m_spriteRenderer.color.g, m_spriteRenderer.color.b, m_spriteRenderer.color.a + factor * spead * Time.deltaTime);

                if (m_spriteRenderer.color.a <= coef || m_spriteRenderer.color.a >= 1)
                {
                    isWork = false;
                    if (m_spriteRenderer.color.a > 1)
                    {
                        m_spriteRenderer.color = new Color(m_spriteRenderer.color.r, m_spriteRenderer.color.g, m_spriteRenderer.color.b, 1);
                    }


                    if (onFinish != null)
                    {
                        onFinish.Invoke();
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Only x and y are tweened toward the target, with z carried along unchanged. Speed is the
        /// 2D distance divided by time.
        /// </summary>
        private IEnumerator Scale(Vector2 scale, float time, Action onFinish)
        {
            bool isScale = true;
            float distance = Vector2.Distance(this.transform.localScale, scale);
            float speed = distance / time;

            while (isScale)
            {
                this.transform.localScale = Vector3.MoveTowards(this.transform.localScale,
                    new Vector3(scale.x, scale.y, this.transform.localScale.z), speed * Time.deltaTime);

                if ((new Vector2(this.transform.localScale.x, this.transform.localScale.y)) == scale)
                {
                    isScale = false;

                    if (onFinish != null)
                    {
                        onFinish.Invoke();
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled game time, so pausing the time scale also delays the reset of
        /// the hint flag.
        /// </summary>
        private IEnumerator WaitAfterHint(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            m_isHinted = false;
        }

        /// <summary>
        /// Cancels only when the given item is this instance and a fade handle exists; otherwise
        /// nothing happens.
        /// </summary>
        protected void StopFade(LevelItem item)
        {
            if (item == this && m_fadeCoroutine != null)
            {
                StopCoroutine(m_fadeCoroutine);
                m_fadeCoroutine = null;
            }
        }

        protected void StopScale(LevelItem item)
        {
            if (item == this && m_scaleCoroutine != null)
            {
                StopCoroutine(m_scaleCoroutine);
                m_scaleCoroutine = null;
            }
        }

        /// <summary>
        /// Has no effect on items that only have a polygon collider.
        /// </summary>
        public void SwitchBoxCollider(bool isOn)
        {
            BoxCollider2D coll = m_spriteRenderer.gameObject.GetComponent<BoxCollider2D>();
            if(coll != null)
            {
                coll.enabled = isOn;
            }

        }
        

    }
}
