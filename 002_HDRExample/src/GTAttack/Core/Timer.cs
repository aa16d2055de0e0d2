using System;
using Indiefreaks.Xna.Collections;
using GTAttack;
using GTAttack.Core;
using GTAttack.Particles;
using Indiefreaks.Xna;
namespace GTAttack.Core {
	/// <summary>
	/// A simple timer class.
	/// Timers can repeat or not repeat.
	/// Timers have a specified duration in seconds.
	/// Timers tick when their duration has been reached.
	/// When a repeating timer ticks, the timer is returned back to the beginning of its duration
	/// rather than zero.
	/// Timers have a generic Tag property to allow users to "attach" data to a timer.
	/// Timers can be created and stopped (invalidated) at any time.
	/// </summary>
    public sealed class Timer
    {
        /// <summary>
        /// Starts with room for 10 timers. Deinitialize clears the delegate and Tag so a reused
        /// timer keeps no reference to its previous owner's data.
        /// </summary>
        private static readonly Pool<Timer> Timers = new Pool<Timer>(10, t => t._valid)
        {
            Initialize = t => { t._valid = true; t._time = 0; },
            Deinitialize = t => { t._tick = null; t.Tag = null; },
        };

        /// <summary> Exposed to let users pass data along with the tick. </summary>
        public object Tag { get; set; }

        /// <summary> Whether this timer repeats after a tick. </summary>
        public bool Repeats { get; private set; }

        /// <summary> Amount of time this timer waits before firing. </summary>
        public float TickLength { get; private set; }

        private Action<Timer> _tick;
        private float _time;
        private bool _valid;

        /// <summary>
        /// Creates a new timer from the pool.
        /// </summary>
        /// <param name="tickLength"> Delay that should pass before the timer fires. </param>
        /// <param name="repeats"> Whether the timer repeats after the tick runs. </param>
        /// <param name="tick"> Delegate to run when the timer ticks. </param>
        /// <exception cref="ArgumentException"> Thrown on bad timer length. </exception>
        /// <exception cref="ArgumentNullException"> tick was null. </exception>
        public static Timer Create(float tickLength, bool repeats, Action<Timer> tick)
        {
            // A zero length would make a repeating timer fire on every update.
            if (tickLength <= 0)
                throw new ArgumentException("tickLength must be greater than zero.");
            if (tick == null)
                throw new ArgumentNullException("tick");

            Timer t = Timers.New();
            t.TickLength = tickLength;
            t.Repeats = repeats;
            t._tick = tick;
            return t;
        }

        /// <summary>
        /// Stops the timer immediately and makes its slot in the pool available.
        /// </summary>
        public void Stop()
        {
            // From now on Update skips this timer, even if it is called from inside its own tick.
            _valid = false;
        }

        /// <summary>
        /// Updates all timers.
        /// </summary>
        /// <param name="dt"> Elapsed time for this frame. </param>
        public static void Update(float dt)
        {
            for (int i = 0; i < Timers.ValidCount; ++i)
            {
                Timer t = Timers[i];
                if (!t._valid)
                    continue;
                
                t._time += dt;
                if (t._time >= t.TickLength)
                {
                    // Runs at most once per update. With dt 2.5 and length 1, it ticks now, keeps
                    // 1.5, and ticks again next update.
                    t._tick(t);
                    // Keeps the overshoot instead of resetting to zero. With length 1 and time
                    // 1.3, the timer starts over at 0.3.
                    t._time -= t.TickLength;
                    
                    // On non-repeating timers, stop after the first tick.
                    if (!t.Repeats)
                        t._valid = false;
                }
            }
            
            // Runs once after the loop, so the pool changes only after every timer has been
            // updated for this frame.
            Timers.CleanUp();
        }
    }
}
