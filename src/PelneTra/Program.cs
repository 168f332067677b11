/*
 * Starts the Windows Forms main window in a language picked by the first command-line switch and
 * sets a static MainForm flag on power mode changes.
 */
using System;
using System.Windows.Forms;

namespace PelneTra
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string sLanguage = "Last";

            // Only args[0] is checked; a missing or unknown switch keeps "Last".
            if (args.Length > 0) //cmdLine args
            {
                switch (args[0])
                {
                    case "/hebrew":  //Hebrew language
                        {
                            sLanguage = "Heb";
                            break;
                        }
                    case "/english":  //English language
                        {
                            sLanguage = "Eng";
                            break;
                        }
                    case "/chinese":  //Chinese language
                        {
                            sLanguage = "Chn";
                            break;
                        }
                }
            }

            // Subscribed before Application.Run, so power events during the form's lifetime reach
            // the handler.
            Microsoft.Win32.SystemEvents.PowerModeChanged +=
                                                 new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(sLanguage));
        }

        static void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            MainForm.m_HandlePowerOff = true;
        }

        /// <summary>
        /// Sets the same flag as OnPowerModeChanged, for session switch events.
        /// </summary>
        static void HandleSessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            MainForm.m_HandlePowerOff = true;  

        }


    }
}
