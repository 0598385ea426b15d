using System.Windows;

namespace RenroTia
{
    public static class ApplicationExtensions
    {
        static bool doOnlyOneShutdown = false;
        public static void ShutdownStudio ( this Application app )
        {
            //
            // Sometimes, a program may receive two successive shutdowns, usually seen with Studio. 
            // This catches that situation.
            //
            if ( doOnlyOneShutdown )
            {
                return;
            }

            //
            // Closing the main window lets the application shut down gently.
            // Without a main window, the application is shut down directly.
            //
            if ( Application.Current?.MainWindow != null )
            {
                // Closing here leaves the application to shut itself down as its shutdown mode
                // dictates.
                Application.Current.MainWindow.Close ();
            }
            else if ( Application.Current != null )
            {
                Application.Current.Shutdown ();
            }

            // The flag is set even when no application exists, so any later call returns at once
            // without closing anything.
            doOnlyOneShutdown = true;
        }
    }
}
