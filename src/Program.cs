/*
 * Process entry point. It checks XAML process requirements and sets up WinRT COM wrappers. It then
 * starts the XAML application, whose callback installs a dispatcher-queue synchronization context
 * on its thread before constructing App.
 */
using System.Runtime.InteropServices;

namespace TORNEREN
{
    /// <summary>
    /// Program class.
    /// </summary>
    public static class Program
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2406")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.STAThreadAttribute]
        static void Main(string[] args)
        {
            XamlCheckProcessRequirements();

            global::WinRT.ComWrappersSupport.InitializeComWrappers();

            // The callback runs on the new UI thread; App must be created there, after the context
            // is set.
            global::Microsoft.UI.Xaml.Application.Start((p) => {
                var context = new global::Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(global::Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());
                // Awaits started on this thread resume through its dispatcher queue.
                global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                new global::TORNEREN.App();
            });
        }

        
        /// <summary>
        /// Native export of Microsoft.ui.xaml.dll; the search-path attribute limits where the DLL
        /// is loaded from.
        /// </summary>
        [DllImport("Microsoft.ui.xaml.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
        private static extern void XamlCheckProcessRequirements();
    }

}
