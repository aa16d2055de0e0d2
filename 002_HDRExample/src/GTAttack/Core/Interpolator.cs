using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GTAttack.Core
{
    /// <summary>
    /// Moves a value from a start to an end value over a duration in seconds. The Application
    /// advances every running interpolator once per frame: each step sets Value and calls the step
    /// delegate, and the last step (Value equal to the end value) also calls the completed delegate
    /// and ends the interpolator.
    /// </summary>
    public sealed class Interpolator
    {
        private static readonly List<Interpolator> Running = new List<Interpolator>();

        private readonly float _start;
        private readonly float _end;
        private readonly float _duration;
        private readonly Action<Interpolator> _step;
        private readonly Action<Interpolator> _completed;
        private float _time;

        private Interpolator(float start, float end, float duration, Action<Interpolator> step, Action<Interpolator> completed)
        {
            _start = start;
            _end = end;
            _duration = duration;
            _step = step;
            _completed = completed;
        }

        /// <summary>
        /// The current value, between the start and the end value.
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// Starts a new interpolator.
        /// </summary>
        /// <param name="start">Value at the beginning.</param>
        /// <param name="end">Value at the end.</param>
        /// <param name="duration">Length in seconds.</param>
        /// <param name="step">Called every frame after Value has moved on.</param>
        /// <param name="completed">Called once after the last step; may be null.</param>
        public static Interpolator Create(float start, float end, float duration, Action<Interpolator> step, Action<Interpolator> completed)
        {
            var interpolator = new Interpolator(start, end, duration, step, completed);
            Running.Add(interpolator);
            return interpolator;
        }

        /// <summary>
        /// Advances every running interpolator by dt seconds.
        /// </summary>
        internal static void Update(float dt)
        {
            // A copy, because step and completed delegates may start new interpolators; those
            // begin moving on the next update.
            Interpolator[] running = Running.ToArray();
            foreach (Interpolator interpolator in running)
            {
                interpolator._time += dt;
                float amount = Math.Min(interpolator._time / interpolator._duration, 1f);
                interpolator.Value = MathHelper.Lerp(interpolator._start, interpolator._end, amount);
                interpolator._step(interpolator);

                if (amount >= 1f)
                {
                    Running.Remove(interpolator);
                    if (interpolator._completed != null)
                    {
                        interpolator._completed(interpolator);
                    }
                }
            }
        }
    }
}
