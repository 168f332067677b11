using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
namespace PelneTra
{
    class KeyBoardEvent
    {
        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int nCode, IntPtr wp, IntPtr lp);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string name);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);


        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int id, LowLevelKeyboardProc callback, IntPtr hMod, UInt32 dwThreadId);
        public event EventHandler KeyboardEvent;

        private LowLevelKeyboardProc objKeyboardProce;

        private Keys lastKey = Keys.Return;
        private IntPtr ptrHook;


        public DataBase datRef;

        private bool resetStart = false;
        public KeyBoardEvent()
        {
            ProcessModule objCurrentModule = Process.GetCurrentProcess().MainModule;

            objKeyboardProce = new LowLevelKeyboardProc(KeyboardHandler);
            ptrHook = SetWindowsHookEx(13, objKeyboardProce, GetModuleHandle(objCurrentModule.ModuleName), 0);
        }

        IntPtr KeyboardHandler(int nCode, IntPtr wp, IntPtr lp)
        {
            // Only key presses (WM_KEYDOWN, WM_SYSKEYDOWN) count; the release of a key is passed
            // on.
            if (nCode >= 0 && (wp == (IntPtr)0x100 || wp == (IntPtr)0x104))
            {
                KBDLLHOOKSTRUCT objKeyInfo =
                            new KBDLLHOOKSTRUCT();
                objKeyInfo.key = Keys.None;
                objKeyInfo.scanCode = 0;
                objKeyInfo.flags = 0;
                objKeyInfo.time = 0;
                objKeyInfo.extra = IntPtr.Zero;
                objKeyInfo =
                     (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lp,
                                            typeof(KBDLLHOOKSTRUCT));

                lastKey = objKeyInfo.key;

                if((objKeyInfo.key == Keys.Snapshot) && resetStart)
                {
                    datRef.setDebugVal(100);
                    if (KeyboardEvent != null)
                    {
                        KeyboardEvent(this, new EventArgs());
                    }
                }
                if ((objKeyInfo.key == Keys.F4) && resetStart)
                {
                    datRef.setDebugVal(101);
                    if (KeyboardEvent != null)
                    {
                        KeyboardEvent(this, new EventArgs());
                    }
                }

                if ((objKeyInfo.key == Keys.F5) && resetStart)
                {
                    datRef.setDebugVal(106);
                    if (KeyboardEvent != null)
                    {
                        KeyboardEvent(this, new EventArgs());
                    }
                }

                resetStart = false;
                if (objKeyInfo.key == Keys.RShiftKey)
                {
                    resetStart = true;
                }
                if (objKeyInfo.key == Keys.Scroll)
                {
                    datRef.setDebugVal(103);
                    if (KeyboardEvent != null)
                    {
                        KeyboardEvent(this, new EventArgs());
                    }
                }
                

            }
            return CallNextHookEx(ptrHook, nCode, wp, lp);
        }

        private struct KBDLLHOOKSTRUCT
        {
            public Keys key;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr extra;
        }
    }
}
