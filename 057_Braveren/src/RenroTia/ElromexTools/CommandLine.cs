/*
 * Reads process-wide switches from the command line once, in the static constructor, before any
 * property is first read. The read-only properties expose flags for automation, init mode and
 * fixed-size UI, together with the fixed menu and library-tab widths.
 */
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.ElromexTools
{
    public static class CommandLine
    {
        static readonly string AutomationSwitch = "-automation";
        static bool _UIAutomation = false;
        static readonly string FixedSizeUISwitch = "-fixedsizeui";
        static bool _fixedSizeUI = false;
        /// <summary>
        /// These are the default widths for five main-menu entries. A -fixedsizeui value list can
        /// overwrite them in place.
        /// </summary>
        static int[] _fixedMainMenuEntryWidths = new int[] {80, 100, 100, 100, 50};
        static int _fixedLibraryTabWidth = 180;
        static readonly string InitModeSwitch = "-init";
        static bool _initMode = false;

        public static bool UIAutomation
        {
            get { return _UIAutomation; }
        }

        public static bool FixedSizeUI
        {
            get { return _fixedSizeUI; }
        }

        public static int[] FixedMainMenuEntryWidths
        {
            get { return _fixedMainMenuEntryWidths; }
        }
        
        public static int FixedLibraryTabWidth
        {
            get { return _fixedLibraryTabWidth; }
        }

        public static bool InitMode
        {
            get { return _initMode; }
        }

        /// <summary>
        /// Every argument is checked, including the program path that GetCommandLineArgs puts
        /// first.
        /// </summary>
        static CommandLine()
        {
            foreach(var arg in Environment.GetCommandLineArgs())
            {
                // Arguments are lowercased first, so "-Automation" matches too. The automation and
                // init switches must match exactly, while any argument starting with -fixedsizeui
                // turns on fixed-size UI.
                var param = arg.ToLower();

                if(param == AutomationSwitch)
                    _UIAutomation = true;
                else if(param == InitModeSwitch)
                    _initMode = true;
                else if(param.StartsWith(FixedSizeUISwitch, StringComparison.OrdinalIgnoreCase))
                {
                    _fixedSizeUI = true;
                    // The width list is optional. A bare -fixedsizeui keeps all default widths.
                    var pos = param.IndexOf(":");
                    if(pos != -1)
                    {
                        var vals = param.Remove(0, pos+1).Split(',');
                        int i;
                        // The first five comma-separated values fill the menu widths in order. A
                        // value that does not parse leaves that slot at its default.
                        for(i = 0; i < vals.Length && i < _fixedMainMenuEntryWidths.Length; ++i)
                        {
                            int v;
                            if(int.TryParse(vals[i], out v))
                                _fixedMainMenuEntryWidths[i] = v;
                        }
                        // A sixth value sets the library tab width. For example,
                        // "-fixedsizeui:60,70,80,90,40,200" sets five menu widths and a tab width
                        // of 200. Any values after that are ignored.
                        if(i < vals.Length)
                        {
                            int v;
                            if(int.TryParse(vals[i], out v))
                                _fixedLibraryTabWidth = v;
                            ++i;
                        }
                    }
                }
            }
        }
    }
}
