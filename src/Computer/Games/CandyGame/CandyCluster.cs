/*
 * Animates one candy image in a grid row with DOTween and reports each finished animation back to
 * the CandyRow that owns it. Init must run first, because it caches the Image and the row that
 * later calls use for sprites and for the default position. A cluster drops in from above with a
 * bouncing ease, pops or bursts in place by scaling to zero, or falls away below. Completion
 * callbacks set the InPosition, Popped and Active flags, then call CandyPositioned, CandyPopped,
 * BombBurst or CandyCleared on the row.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Computer.Games.CandyGame
{
    /// <summary>
    /// Serializable lets Unity edit this class inline inside another component, which is how the
    /// gameObject field gets assigned.
    /// </summary>
    [Serializable]
    public class CandyCluster
    {
#pragma warning disable 0649
        [SerializeField] GameObject gameObject;
#pragma warning restore 0649

        Image _image;
        CandyType _candyType;
        float _candyValue;
        CandyRow _candyRow;
        /// <summary>
        /// All three flags start true, so a fresh cluster counts as positioned, not mid-pop and
        /// active before any animation runs.
        /// </summary>
        bool _inPosition = true;
        bool _popped = true;
        /// <summary>
        /// Cleared only when a pop, burst or clear finishes, which tells PositionCandy to restart
        /// the cluster from above the grid.
        /// </summary>
        bool _active = true;

        /// <summary>
        /// Names which arc of the bounce ease is running, so each landing triggers its squash only
        /// once.
        /// </summary>
        enum BounceCount { None, One, Two, Three };

        /// <summary>
        /// The row is asked each time, so this class never stores its own resting spot.
        /// </summary>
        Vector3 _defaultPosition { get => _candyRow.GetDefaultPosition(this); }

        public CandyType CandyType => _candyType;
        public float CandyValue => _candyValue;
        public bool InPosition => _inPosition;
        public bool Popped => _popped;
        public bool Active => _active;

        /// <summary>
        /// Initializes candy cluster
        /// </summary>
        /// <param name="candyRow"></param>
        /// <returns>Default position in CandyRow</returns>
        public Vector3 Init(CandyRow candyRow)
        {
            this._candyRow = candyRow;
            this._image = gameObject.GetComponent<Image>();

            // Returns the local position the object had in the scene, read before any tween here
            // has moved it.
            return gameObject.transform.localPosition;
        }

        /// <summary>
        /// Changes candy type with candy value and candy sprite
        /// </summary>
        /// <param name="candyType"></param>
        /// <param name="candyValue"></param>
        /// <param name="candySprite"></param>
        public void ChangeType(CandyType candyType, float candyValue, Sprite candySprite)
        {
            this._candyType = candyType;
            this._candyValue = candyValue;
            ChangeSprite(candySprite);
        }

        /// <summary>
        /// Change candy sprite
        /// </summary>
        /// <param name="candySprite"></param>
        void ChangeSprite(Sprite candySprite)
        {
            // Re-enables the image first, because a finished pop or burst left it hidden.
            ShowSprite();
            _image.sprite = candySprite;
        }

        /// <summary>
        /// Disable candy sprite
        /// </summary>
        void HideSprite()
        {
            _image.enabled = false;
        }

        /// <summary>
        /// Enable candy sprite
        /// </summary>
        void ShowSprite()
        {
            _image.enabled = true;
        }

        /// <summary>
        /// Reset candy cluster position
        /// </summary>
        public void ResetPosition()
        {
            Vector3 defaultpos = _defaultPosition;
            // Vector3 is a struct, so this raises only the local copy, 1000 units above the
            // resting spot, for PositionCandy to drop from.
            defaultpos.y += 1000;

            gameObject.transform.localPosition = defaultpos;
            // Undoes the zero scale and the spin that a pop or burst leaves behind.
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Tweens candy cluster position
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="animationCurve"></param>
        public void PositionCandy(float speed, AnimationCurve animationCurve)
        {
            if (!_active)
                ResetPosition();

            _inPosition = false;
            // A cluster already at rest reports to the row at once, so the row still gets its
            // callback without a tween.
            if (Vector3.Distance(gameObject.transform.localPosition, _defaultPosition) < 0.001f)
            {
                _inPosition = true;
                _candyRow.CandyPositioned();
                _active = true;
                return;
            }

            float value = 0f;
            Vector3 startPos = gameObject.transform.localPosition;

            // The captured local stays apart from the tuple element of the same name below, which
            // is read as bounce.bounceCount.
            BounceCount bounceCount = BounceCount.None;

            // Tweens a plain 0 to 1 value that is speed-based, so the time is 1 divided by speed,
            // for example 0.5 s for speed 2.
            DOTween.To(() => value, x => value = x, 1, speed)
                .OnUpdate(() =>
                {
                    // Only y is replaced below, so x and z keep whatever the transform holds.
                    Vector3 endPos = gameObject.transform.localPosition;

                    (float newValue, BounceCount bounceCount) bounce = EaseOutBounce(value);

                    // Entering the first rebound arc means the candy just hit its spot, so it
                    // squashes to 70% height and springs back. The second landing squashes to 90%,
                    // and the third gets none.
                    if (bounce.bounceCount == BounceCount.One && bounceCount == BounceCount.None)
                    {
                        Vector3 targetScale = new Vector3(1, 0.7f, 1);
                        gameObject.transform.DOScale(targetScale, 0.08f)
                            .SetEase(Ease.OutCirc)
                            .OnComplete(() =>
                            {
                                gameObject.transform.DOScale(Vector3.one, 0.04f)
                                    .SetEase(Ease.InCirc);
                            });
                        bounceCount = BounceCount.One;
                    }
                    else if (bounce.bounceCount == BounceCount.Two && bounceCount == BounceCount.One)
                    {
                        Vector3 targetScale = new Vector3(1, 0.9f, 1);
                        gameObject.transform.DOScale(targetScale, 0.05f)
                            .SetEase(Ease.OutCirc)
                            .OnComplete(() =>
                            {
                                gameObject.transform.DOScale(Vector3.one, 0.025f)
                                    .SetEase(Ease.InCirc);
                            });
                        bounceCount = BounceCount.Two;
                    }
                    // Mathf.Lerp clamps t to the range 0 to 1. At value 0.5 the ease returns about
                    // 0.766, so y sits 77% of the way down. At value 1 it returns exactly 1, so
                    // the candy ends on its resting spot.
                    endPos.y = Mathf.Lerp(startPos.y, _defaultPosition.y, bounce.newValue);

                    gameObject.transform.localPosition = endPos;
                })
                .OnComplete(() =>
                {
                    _inPosition = true;
                    _candyRow.CandyPositioned();
                    _active = true;
                })
                .SetSpeedBased()
                .SetTarget(gameObject.transform);
        }

        /// <summary>
        /// Pops candy
        /// </summary>
        /// <param name="speed"></param>
        public void PopCandy(float speed)
        {
            _popped = false;
            // After a 0.3 s delay the candy grows to 1.2 times its size, then shrinks to zero
            // while spinning. Both steps are speed-based, so their length follows the size change.
            gameObject.transform.DOScale(Vector3.one * 1.2f, speed).OnComplete(() =>
            {
                gameObject.transform.DOScale(Vector3.zero, speed * 5)
                    .OnUpdate(() =>
                    {
                        Vector3 euler = gameObject.transform.rotation.eulerAngles;
                        // Adds a fixed angle every frame, speed times 5 degrees, for example 2.5
                        // degrees at speed 0.5.
                        euler.z += speed * 5;
                        gameObject.transform.rotation = Quaternion.Euler(euler);

                    })
                    .OnComplete(() =>
                    {
                        // Hiding the image and clearing Active makes the next PositionCandy reset
                        // it above the grid.
                        HideSprite();
                        _popped = true;
                        _inPosition = false;
                        _active = false;
                        _candyRow.CandyPopped(this);
                    })
                    .SetSpeedBased();
            })
            .SetSpeedBased()
            .SetDelay(0.3f);
        }

        /// <summary>
        /// Tweens clear candy cluster position
        /// </summary>
        /// <param name="speed"></param>
        public void ClearCandy(float speed)
        {
            // A popped or cleared cluster has nothing on screen, so it returns without calling
            // CandyCleared.
            if (!_active)
                return;

            Vector3 targetPos = _defaultPosition;
            // Falls to 1000 units below its resting spot, speeding up under the InCirc ease.
            targetPos.y -= 1000;

            float value = 0f;
            Vector3 startPos = gameObject.transform.localPosition;

            DOTween.To(() => value, x => value = x, 1, speed)
                .OnUpdate(() =>
                {
                    Vector3 endPos = gameObject.transform.localPosition;

                    endPos.y = Mathf.Lerp(startPos.y, targetPos.y, value);

                    gameObject.transform.localPosition = endPos;
                })
                .OnComplete(() =>
                {
                    _inPosition = false;
                    _active = false;
                    _candyRow.CandyCleared();
                })
                .SetSpeedBased()
                .SetEase(Ease.InCirc)
                .SetTarget(gameObject.transform);
        }

        /// <summary>
        /// Stops every animation of the cluster before it calls back, for a round that is called
        /// off; a pop or burst so stopped counts as done.
        /// </summary>
        public void StopAnimations()
        {
            // This kills every tween that targets the transform, including both value tweens,
            // without running their OnComplete callbacks, so the row is not told. Popped is set by
            // hand so that no one waits for a pop that will never finish.
            gameObject.transform.DOKill();
            _popped = true;
        }

        /// <summary>
        /// Tweens bomb shaking and bursts
        /// </summary>
        public void BurstBomb()
        {
            _popped = false;
            // The shake chain runs through scales of 1.1, 0.9, 1.4, 0.7 and 2, then 0, for 1.2 s
            // in all, before the row hears of the burst.
            gameObject.transform.DOScale(Vector3.one * 1.1f, 0.2f).OnComplete(() =>
            {
                gameObject.transform.DOScale(Vector3.one * 0.9f, 0.2f).OnComplete(() =>
                {
                    gameObject.transform.DOScale(Vector3.one * 1.4f, 0.15f).OnComplete(() =>
                    {
                        gameObject.transform.DOScale(Vector3.one * 0.7f, 0.15f).OnComplete(() =>
                        {
                            gameObject.transform.DOScale(Vector3.one * 2, 0.3f).OnComplete(() =>
                            {
                                gameObject.transform.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
                                {
                                    HideSprite();
                                    _popped = true;
                                    _inPosition = false;
                                    _active = false;
                                    _candyRow.BombBurst(this);
                                })
                                .SetEase(Ease.OutCirc);
                            })
                            .SetEase(Ease.InCirc);
                        })
                        .SetEase(Ease.OutCirc);
                    })
                    .SetEase(Ease.InCirc);
                })
                .SetEase(Ease.OutCirc);
            })
            .SetEase(Ease.InCirc);
        }

        /// <summary>
        /// Calculates bounce ease
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        (float, BounceCount) EaseOutBounce(float x)
        {
            // These are the usual bounce-ease constants: four parabolic arcs that each end at 1
            // when they land. The second value names the arc, for example x 0.3 falls in None.
            float n1 = 7.5625f;
            float d1 = 2.75f;

            if (x < 1 / d1)
                return (n1 * x * x, BounceCount.None);
            else if (x < 2 / d1)
                return (n1 * (x -= 1.5f / d1) * x + 0.75f, BounceCount.One);
            else if (x < 2.5 / d1)
                return (n1 * (x -= 2.25f / d1) * x + 0.9375f, BounceCount.Two);
            else
                return (n1 * (x -= 2.625f / d1) * x + 0.984375f, BounceCount.Three);
        }

        /// <summary>
        /// Resets candy cluster default position
        /// </summary>
        public void ResetCluster()
        {
            // Snaps straight to the resting spot with no tween and leaves every flag as it was.
            gameObject.transform.localPosition = _defaultPosition;
        }
    }
}
