/*
 * Sets up the settings window as a Windows Forms app: it registers a process-wide
 * unhandled-exception handler, turns on visual styles, then runs the settings form until it
 * closes.
 */
namespace Service_Settings
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The handler is registered before the message loop starts, so it also sees exceptions
            // thrown while the form runs.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ServiceSettingsForm());
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = (Exception)e.ExceptionObject;

        }
    }
}
