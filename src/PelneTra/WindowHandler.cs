using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PelneTra
{
    class WindowHandler
    {
        private const int SM_CXSCREEN = 0; // x screen size
        private const int SM_CYSCREEN = 1; // y screen size
        private const int SWP_SHOWWINDOW = 0x0040;
        /// <summary>
        /// A zero insert-after handle puts the window at the top of the Z order.
        /// </summary>
        private static IntPtr HWND_TOP = System.IntPtr.Zero; //z-axis top window
        

        public DataBase m_DatabaseRef;

        [DllImport("user32.dll")]
        static extern int FindWindow(string className, string windowText);


        [DllImport("user32.dll")]
        static extern int ShowWindow(int hwnd, int command);
        
        //Call this function to get (kind of) the screen resolution
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int which);

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern void SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int X, int Y, int width, int height, uint flags);
        
        /// <summary>
        /// These read the primary screen size in pixels on every access, so a resolution change is
        /// picked up on the next call.
        /// </summary>
        private static int ScreenX { get { return GetSystemMetrics(SM_CXSCREEN); } }
        private static int ScreenY { get { return GetSystemMetrics(SM_CYSCREEN); } }

        private static void SetWinFullScreen(IntPtr hwnd)
        {
            SetWindowPos(hwnd, HWND_TOP, 0, 0, ScreenX, ScreenY, SWP_SHOWWINDOW); //set window location and size.
        }


        /// <summary>
        /// Maximize window helper.
        /// </summary>
        public void Maximize(Form targetForm, bool refresh = true) //helper function that handles focus and location of the fom
        {
            // m_DatabaseRef must be set before this is called. In debug mode TopMost is left as it
            // was, not cleared.
            if (!m_DatabaseRef.DebugMode)
            {
                targetForm.TopMost = true; //force the form to be on to p
            }
            // Opacity is a 0 to 1 fraction and larger values are clamped, so 100 means fully
            // opaque.
            targetForm.Opacity = 100;
            SetWinFullScreen(targetForm.Handle);
            targetForm.WindowState = FormWindowState.Maximized;

            IntPtr foregroundWindow = GetForegroundWindow();
            // With refresh true, focus and the borderless style are forced on every call. With
            // refresh false, this happens only when another window has the foreground.
            if (refresh || foregroundWindow != targetForm.Handle)    //if the form isn't the active form
            {
                SetForegroundWindow(targetForm.Handle);
                targetForm.FormBorderStyle = FormBorderStyle.None;
                targetForm.Focus();
                targetForm.Refresh();
            }
        }
        public void MaxTopMost(Form targetForm) //helper function that handles focus and location of the fom
        {
            if (!m_DatabaseRef.DebugMode) 
            {
                targetForm.TopMost = true; //force the form to be on to p
            }
            targetForm.Opacity = 100;
            SetWinFullScreen(targetForm.Handle);
            targetForm.Refresh();
        }
        public void Minimize(Form targetForm)
        {
            targetForm.WindowState = FormWindowState.Minimized;
            targetForm.FormBorderStyle = FormBorderStyle.None;
            targetForm.TopMost = false;
            targetForm.ControlBox = false;
            // An opacity of 0 keeps the form present but invisible.
            targetForm.Opacity = 0;
            // Changing ShowInTaskbar on a form that already has a handle makes Windows Forms
            // recreate that handle, so any handle saved earlier goes stale.
            targetForm.ShowInTaskbar = false;
        }


    }
}
