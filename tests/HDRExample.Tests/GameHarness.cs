using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace HDRExample.Tests
{
    /// <summary>
    /// Runs one HDRGame for the whole "Game" collection on a thread of its own (the window and its GL
    /// context belong to that thread). Tests hand work to the game thread between frames and drive it
    /// with SDL virtual game controllers, through the game's own input code.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        // Buttons and axes of an SDL virtual game controller.
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LB = 9, RB = 10;
        public const int DpadUp = 11, DpadDown = 12, DpadLeft = 13, DpadRight = 14;
        public const int LeftX = 0, LeftY = 1, LeftTrigger = 4, RightTrigger = 5;

        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] private static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        private readonly ConcurrentQueue<Action> _work = new ConcurrentQueue<Action>();
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        private readonly List<IntPtr> _pads = new List<IntPtr>();
        private readonly Thread _thread;
        private long _frame;

        public HDRGame Game { get; private set; }

        /// <summary> What ended the game thread, if it ended by an exception. </summary>
        public Exception Failure { get; private set; }

        public bool Exited { get; private set; }

        /// <summary> The folder the game's saves go to for this run. </summary>
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "hdrexample-tests-" + Guid.NewGuid().ToString("N"));

        public GameHarness()
        {
            // Saves land in a fresh folder, so the run starts with no career.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            _thread = new Thread(Run) { IsBackground = true, Name = "game" };
            _thread.Start();
            if (!_started.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the game did not start: " + Failure);
        }

        private void Run()
        {
            try
            {
                Game = new HDRGame();
                Game.Components.Add(new Pump(this));
                Game.Run();
            }
            catch (Exception e)
            {
                Failure = e;
            }
            Exited = true;
            _started.Set();
        }

        /// <summary> Runs queued work on the game thread once a frame, before the game's components. </summary>
        private sealed class Pump : GameComponent
        {
            private readonly GameHarness _harness;

            public Pump(GameHarness harness) : base(harness.Game)
            {
                _harness = harness;
                UpdateOrder = int.MinValue;
            }

            public override void Initialize()
            {
                _harness.AttachPad();
                _harness._started.Set();
            }

            public override void Update(GameTime gameTime)
            {
                Interlocked.Increment(ref _harness._frame);
                while (_harness._work.TryDequeue(out Action action))
                    action();
            }
        }

        private void AttachPad()
        {
            IntPtr pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            Assert.NotEqual(IntPtr.Zero, pad);
            _pads.Add(pad);
        }

        /// <summary> Plugs in one more pad (the next PlayerIndex). </summary>
        public void AddPad()
        {
            Do(AttachPad);
            Frames(10);
        }

        /// <summary> Runs an action on the game thread between two frames and waits for it. </summary>
        public void Do(Action action)
        {
            Get(() => { action(); return 0; });
        }

        public T Get<T>(Func<T> func)
        {
            if (Thread.CurrentThread == _thread)
                return func();
            CheckRunning();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Enqueue(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                while (!done.Wait(100))
                    CheckRunning();
            }
            if (error != null)
                throw new Exception("on the game thread: " + error.Message, error);
            return result;
        }

        /// <summary> Waits until the condition, read on the game thread, holds; fails after the timeout. </summary>
        public void WaitUntil(Func<bool> condition, double seconds, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Get(condition))
            {
                if (DateTime.UtcNow > end)
                    throw new XunitException("timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        public void Frames(int count)
        {
            long target = Interlocked.Read(ref _frame) + count;
            while (Interlocked.Read(ref _frame) < target)
            {
                CheckRunning();
                Thread.Sleep(5);
            }
        }

        /// <summary> Presses and releases a button of a pad, held long enough for the game to see it. </summary>
        public void Press(int button, int pad = 0)
        {
            Do(() => SDL_JoystickSetVirtualButton(_pads[pad], button, 1));
            Frames(4);
            Do(() => SDL_JoystickSetVirtualButton(_pads[pad], button, 0));
            Frames(4);
        }

        public void Hold(int button, bool down, int pad = 0)
        {
            Do(() => SDL_JoystickSetVirtualButton(_pads[pad], button, (byte)(down ? 1 : 0)));
            Frames(2);
        }

        public void Axis(int axis, short value, int pad = 0)
        {
            Do(() => SDL_JoystickSetVirtualAxis(_pads[pad], axis, value));
            Frames(2);
        }

        /// <summary> The type name of the active game state. </summary>
        public string State
        {
            get { return Get(() => GTAttack.Core.Application.GameState?.GetType().Name); }
        }

        public void WaitForState(string name, double seconds = 20)
        {
            WaitUntil(() => GTAttack.Core.Application.GameState?.GetType().Name == name, seconds, name);
        }

        /// <summary>
        /// Brings the game to the root of the main menu with player one identified: from the title
        /// it presses Start; from a menu state that skips the title it waits for the menu.
        /// </summary>
        public void ToMainMenu()
        {
            WaitForState("MainMenuGameState", 30);
            WaitUntil(() => VisibleTexts().Contains("QUICK RACE") || Field<Indiefreaks.AceOnSteroids.Layers.PressStartLayer>(
                GTAttack.Core.Application.GameState, "_pressStartLayer").Alpha == 1, 20, "the title or the menu");
            if (!VisibleTexts().Contains("QUICK RACE"))
            {
                Frames(5);
                Press(Start);
            }
            WaitUntil(() => VisibleTexts().Contains("QUICK RACE"), 10, "the main menu");
        }

        /// <summary> The texts of every visible label and button of the visible screens the GUI holds. </summary>
        public List<string> VisibleTexts()
        {
            return Get(() =>
            {
                var texts = new List<string>();
                foreach (GTAttack.GUI.Screen screen in Field<List<GTAttack.GUI.Screen>>(Gui, "_screens").Where(s => s.IsVisible))
                    foreach (GTAttack.GUI.Control control in Field<List<GTAttack.GUI.Control>>(screen, "_controls").Where(c => c.IsVisible))
                    {
                        if (control is GTAttack.GUI.Label label) texts.Add(label.Text);
                        if (control is GTAttack.GUI.Button button) texts.Add(button.Text);
                    }
                return texts;
            });
        }

        /// <summary> The text of the focused button of the focused screen. </summary>
        public string FocusedText
        {
            get
            {
                return Get(() => GTAttack.GUI.Screen._focusedScreen == null ? null
                    : Property<GTAttack.GUI.Button>(GTAttack.GUI.Screen._focusedScreen, "FocusedButton")?.Text);
            }
        }

        /// <summary> Reads a non-public field of the game's own objects. </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner as Type ?? owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                    return (T)field.GetValue(owner is Type ? null : owner);
            }
            throw new MissingFieldException(name);
        }

        public static T Property<T>(object owner, string name)
        {
            return (T)owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static GTAttack.GUI.GuiManager Gui
        {
            get { return GTAttack.Core.Application.SunBurn.GetManager<GTAttack.GUI.GuiManager>(); }
        }

        private void CheckRunning()
        {
            if (Exited)
                throw new XunitException("the game has ended" + (Failure == null ? "" : ": " + Failure));
        }

        public void Dispose()
        {
            if (!Exited)
                _work.Enqueue(() => Game.Exit());
            _thread.Join(TimeSpan.FromSeconds(10));
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHarness>
    {
    }

    /// <summary> Order of a test among the game's tests, which share one running game. </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OrderAttribute : Attribute
    {
        public OrderAttribute(int order) { Order = order; }
        public int Order { get; }
    }

    public sealed class ByOrder : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.GetCustomAttributes(typeof(OrderAttribute).AssemblyQualifiedName)
                .Select(a => a.GetNamedArgument<int>("Order")).FirstOrDefault());
        }
    }
}
