/*
 * Declares the winMain tab indices, used to address its tab pages by position: Aggregate is the
 * first tab and Snippet the second.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Input;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Media;
using JavaToCPlusLogic;

namespace Dorbevo
{
    internal partial class winMain : Window
    {
        private enum TheTabPages
        {
            //HOLD must match structure defined in .axaml.
            Aggregate = 0,
            Snippet = 1
        }
    }
}
