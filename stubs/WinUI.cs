// Plain stand-in for the WinUI 3 host (Microsoft.UI.Xaml, Microsoft.UI.Dispatching and
// WinRT.ComWrappersSupport), which runs only on Windows. It holds only the members that Program,
// App and MainWindow call, so that the program starts through its own Program.Main here; it is
// not WinUI and draws nothing.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public class ApplicationInitializationCallbackParams
    {
    }

    public class LaunchActivatedEventArgs
    {
    }

    public class RoutedEventArgs
    {
    }

    public class Application
    {
        // The application that the Start callback created.
        private static Application Started_Application;

        public Application()
        {
            Started_Application = this;
        }

        /// <summary>
        /// Stands in for the method the XAML compiler generates from App.xaml: nothing to load here.
        /// </summary>
        protected void InitializeComponent()
        {
        }

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        /// <summary>
        /// Runs the callback that creates the application, launches it, then keeps this thread, as
        /// the message loop does, until the process is ended.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            callback(new ApplicationInitializationCallbackParams());
            Started_Application.OnLaunched(new LaunchActivatedEventArgs());
            Thread.Sleep(Timeout.Infinite);
        }

        // DllImport's SafeDirectories leave out the program's folder on Linux: the native
        // Microsoft.ui.xaml.dll stand-in that the build puts there is loaded from it by name.
        [ModuleInitializer]
        internal static void Resolve_Native_Xaml_Lib()
        {
            NativeLibrary.SetDllImportResolver(typeof(Application).Assembly, (Library_Name, assembly, Search_Path) =>
                Library_Name == "Microsoft.ui.xaml.dll" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, Library_Name)) : IntPtr.Zero);
        }
    }

    public class Window
    {
        /// <summary>
        /// Stands in for the method the XAML compiler generates from MainWindow.xaml.
        /// </summary>
        protected void InitializeComponent()
        {
        }
    }
}

namespace Microsoft.UI.Dispatching
{
    public class DispatcherQueue
    {
        public static DispatcherQueue GetForCurrentThread()
        {
            return new DispatcherQueue();
        }
    }

    /// <summary>
    /// Work posted here runs on the thread pool, as SynchronizationContext does by default.
    /// </summary>
    public class DispatcherQueueSynchronizationContext : SynchronizationContext
    {
        public DispatcherQueueSynchronizationContext(DispatcherQueue dispatcherQueue)
        {
        }
    }
}

namespace WinRT
{
    public static class ComWrappersSupport
    {
        /// <summary>
        /// There are no COM objects here: nothing to set up.
        /// </summary>
        public static void InitializeComWrappers()
        {
        }
    }
}
