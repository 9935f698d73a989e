/*
 * Event arguments that carry a single bool, set once in the constructor and read through the
 * public value field.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Synetra.Properties;
using System.Resources;
using System.Windows.Resources;
using Synetra.Resources;
using Xceed.Wpf.Toolkit;

namespace Synetra
{
    public class BoolChangedArgs : EventArgs
    {
        public bool value;

        public BoolChangedArgs(bool value)
        {
            this.value = value;
        }
    }
}
