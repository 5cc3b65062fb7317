// Stand-in for the phone's screen and touches: a text loop that prints the page on top and acts on
// typed commands, on one main thread as on a phone.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using EcoLabelIntern;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            Platform.Init();
            var mainThread = new MainThread();
            SynchronizationContext.SetSynchronizationContext(mainThread);

            var app = new App();
            var screen = new Screen(app);
            Platform.Show(app);
            app.SendStart();
            screen.Print();

            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var command = line.Trim();
                    mainThread.Command(() => { if (Run(screen, app, command)) screen.Print(); else mainThread.Stop(); });
                }
                mainThread.EndOfInput();
            }) { IsBackground = true };
            input.Start();
            mainThread.Run(() => { if (screen.Changed) screen.Print(); });
        }

        /// <summary>
        /// Acts on one typed command; false ends the program.
        /// </summary>
        static bool Run(Screen screen, App app, string command)
        {
            if (screen.Camera != null && command != "back")
            {
                var camera = screen.Camera;
                if (command.Length == 0)
                {
                    camera.Cancel();
                }
                else if (File.Exists(command))
                {
                    camera.SetPhotoResult(File.ReadAllBytes(command));
                }
                else
                {
                    Console.WriteLine("no such file: " + command);
                }
                return true;
            }
            if (command == "quit")
            {
                return false;
            }
            if (command == "back")
            {
                // The popup library answers the back button while a popup is open.
                if (Rg.Plugins.Popup.Popup.SendBackPressed())
                    return true;
                if (screen.Camera != null)
                    screen.Camera.GoBack();
                else
                    app.MainPage.SendBackButtonPressed();
            }
            else if (command == "outside")
            {
                var stack = PopupNavigation.Instance.PopupStack;
                if (stack.Count > 0) stack[^1].SendBackgroundClick();
            }
            else if (command == "type" || command.StartsWith("type "))
            {
                screen.Type(command.Substring(4).Trim());
            }
            else if (int.TryParse(command, out int number))
            {
                screen.Tap(number);
            }
            else if (command.Length > 0)
            {
                Console.WriteLine("commands: a number taps it, type TEXT, back, outside, quit");
            }
            return true;
        }
    }

    /// <summary>
    /// The phone's main thread: runs posted work in order, and counts the app's running async void
    /// handlers so that, as a user waits for the screen, the next command waits for them.
    /// </summary>
    class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly ConcurrentQueue<Action> _commands = new ConcurrentQueue<Action>();
        int _running;
        bool _inputEnded, _stopped;

        /// <summary>
        /// Unlike the base SynchronizationContext, which hands posted work to the thread pool, this
        /// queues it for Run, so continuations run on the thread that calls Run.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        /// <summary>
        /// The base class does nothing on these calls; here they keep the count that Run waits on,
        /// and a completion also queues an empty action so a Take blocked in Run wakes and checks
        /// the count again.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref _running);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _running);
            _queue.Add(() => { });
        }

        public void Command(Action command)
        {
            _commands.Enqueue(command);
            _queue.Add(() => { });
        }

        public void EndOfInput() => Command(() => _inputEnded = true);

        public void Stop() => _stopped = true;

        public void Run(Action afterEach)
        {
            while (!_stopped)
            {
                if (Volatile.Read(ref _running) == 0 && _queue.Count == 0)
                {
                    if (_commands.TryDequeue(out var command))
                    {
                        command();
                        afterEach();
                        continue;
                    }
                    if (_inputEnded) break;
                }
                _queue.Take()();
                afterEach();
            }
        }
    }
}
