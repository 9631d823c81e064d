/*
 * Event handlers for the main window's menu items, buttons, context menus and the two snippet text
 * boxes, each passing its work to shared helpers such as ClearClick, InsertFileClick,
 * SnippetConvert, SaveSnippetClick and the two search objects. The shared flag
 * _lastFocusWasSnippetSource is set by the focus handlers and read by Find and Find Again to pick
 * which panel's search object runs. Edition changes set Edition.IsFreeEdition first and then
 * refresh the menu and caption. The async void handlers await with ConfigureAwait(true), so any
 * code after the awaited dialog or search resumes on the UI context that can touch controls.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls;
using Avalonia.Input  ;
using Avalonia.Interactivity;
using Avalonia.Media;
using JavaToCPlusLogic;
using System;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using System.Linq;
using Avalonia.Controls.Presenters;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Platform;
using Avalonia.Controls.Primitives;

namespace Dorbevo
{
    partial class winMain : Window
    {
        /// <summary>
        /// Undo only ever acts on the source box, never the output box.
        /// </summary>
        private void mnuUndo_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Returns early when the menu item is disabled, so a call that reaches this handler
            // while undo is off does nothing.
            if (!mnuUndo.IsEnabled) return;

            txtSnippetSource.Undo();
        }

        private void mnuClear_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ClearClick();
        }
        /// <summary>
        /// Unlike the toolbar button handler below, this path checks the menu item's enabled state
        /// before inserting a file.
        /// </summary>
        private async void mnuInsertFile_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (!mnuInsertFile.IsEnabled) return;

            await InsertFileClick().ConfigureAwait(true);
        }
        private async void mnuFind_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (!mnuFind.IsEnabled) return;

            // The side is taken from whichever snippet box last got focus, so the same menu
            // command searches the source or the output depending on where the user last clicked.
            if (_lastFocusWasSnippetSource)
                await _sourceSearch.do_Find(SnippetSide.OriginalCode).ConfigureAwait(true);
            else
                await _outputSearch.do_Find(SnippetSide.ConvertedCode).ConfigureAwait(true);

            // Runs only after the awaited search has finished, whichever side was searched.
            EnableFindAgain();
        }
        private async void mnuFindAgain_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // When the search state says Find Again is off, the click does nothing; otherwise the
            // side is chosen by the same focus flag as Find, so moving focus between the two
            // commands sends Find Again to the other panel's search object.
            if (SearchState.FindAgainEnabled)
            {
                if (_lastFocusWasSnippetSource)
                    await _sourceSearch.FindAgain().ConfigureAwait(true);
                else
                    await _outputSearch.FindAgain().ConfigureAwait(true);
            }
        }
        /// <summary>
        /// External web and support actions and the diagnostics dialog are one-line handlers; the
        /// diagnostics window is shown modally, owned by this window.
        /// </summary>
        private async void mnuWebSite_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => await WebLinks.GoToWebsiteHomePage(ProductInfo.WebsiteHomePage).ConfigureAwait(true);
        private void mnuContactSupport_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => WebLinks.ContactSupport();
        private async void mnuDiagnostics_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => await new winDiagnostics().ShowDialog(this).ConfigureAwait(true);

        /// <summary>
        /// Builds one help string in a fixed order: free-edition notice, console path note, options
        /// file and quoting notes, the product-specific argument description, then
        /// CommandLineNotes. For example, a free edition with a built-in console starts with the
        /// Premium notice followed by "No console exe path is required."
        /// </summary>
        private async void mnuCommandLineConversion_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            string message;
            // The Premium notice ends in two newlines so the console path sentence starts a new
            // paragraph; otherwise the message starts empty.
            if (Edition.IsFreeEdition)
                message = "Command line conversion is only available with the Premium Edition of " + AppCore.CurrentProductName + ".\n\n";
            else
                message = "";

            if (CommandLineInfo.ConsoleIsBuiltIn)
                message += "No console exe path is required.";
            else
                message += "The console exe path is the location where the console converter was installed (typically 'Program Files' on Windows).";

            message += "\n\nYour most recent converter options are used, but if the optional last argument indicating the location of a conversion options file is included, then that file is imported before the conversion starts. A conversion options file has the extension '.opt' and is produced by exporting existing options to a file from the converter's 'File' menu.";
            message += "\n\nUse quotes for arguments that contain spaces.";
            message += "\n\n";

            // Checked in order and the first matching product wins; if no product flag is true, no
            // argument description is added and the text goes straight to the closing notes. Java
            // and C++ sources take two or three arguments, while C# and VB sources also accept a
            // single conversion group name.
            if (ProductKind.IsJavaToPython)
                message += "The console application can be launched from the command line with two or three arguments. If you specify folders, the first argument is the folder containing the Java files that you wish to convert and the second argument is the folder that the converted files will be written to. If you specify files, the first argument is the file that you wish to convert and the second argument is the path of the converted Python file.";
            else if (ProductKind.IsJavaToCSharp)
                message += "The console application can be launched from the command line with two or three arguments. If you specify folders, the first argument is the folder containing the Java files that you wish to convert and the second argument is the folder that the converted files will be written to. If you specify files, the first argument is the file that you wish to convert and the second argument is the path of the converted C# file.";
            else if (ProductKind.IsJavaToCPlus)
                message += "The console application can be launched from the command line with two or three arguments. If you specify folders, the first argument is the folder containing the Java files that you wish to convert and the second argument is the folder that the converted files will be written to. If you specify files, the first argument is the file that you wish to convert and the second argument is the path of the converted C++ header file.";
            else if (ProductKind.IsCPlusToCSharp)
                message += "The console application can be launched from the command line with two or three arguments. If you specify folders, the first argument is the folder containing the C++ files that you wish to convert and the second argument is the folder that the converted files will be written to. If you specify files, the first argument is the file that you wish to convert and the second argument is the path of the converted C# file.";
            else if (ProductKind.IsCPlusToJava)
                message += "The console application can be launched from the command line with two or three arguments. If you specify folders, the first argument is the folder containing the C++ files that you wish to convert and the second argument is the folder that the converted files will be written to. If you specify files, the first argument is the file that you wish to convert and the second argument is the path of the converted Java file.";
            else if (ProductKind.IsCPlusToPython)
                message += "The console application can be launched from the command line with two or three arguments. If you specify folders, the first argument is the folder containing the C++ files that you wish to convert and the second argument is the folder that the converted files will be written to. If you specify files, the first argument is the file that you wish to convert and the second argument is the path of the converted Python file.";
            else if (ProductKind.IsCSharpToVB)
                message += "The console application can be launched from the command line with one, two, or three arguments. If only one argument is specified, it is interpreted as the name of one of your custom project conversion groups. If two arguments are specified, the first argument is either a C# project file, solution file, folder, or file that you wish to convert, and the second argument is the folder that the converted VB project will be written to or the path of the converted file for the single file conversion case.";
            else if (ProductKind.IsVBToCSharp)
                message += "The console application can be launched from the command line with one, two, or three arguments. If only one argument is specified, it is interpreted as the name of one of your custom project conversion groups. If two arguments are specified, the first argument is either a VB project file, solution file, folder, or file that you wish to convert, and the second argument is the folder that the converted C# project will be written to or the path of the converted file for the single file conversion case.";
            else if (ProductKind.IsCSharpToJava)
                message += "The console application can be launched from the command line with one, two, or three arguments. If only one argument is specified, it is interpreted as the name of one of your custom project conversion groups. If two arguments are specified, the first argument is either a C# project file, folder, or file that you wish to convert, and the second argument is the folder that the converted Java files will be written to or the path of the converted file for the single file conversion case.";
            else if (ProductKind.IsCSharpToCPlus)
                message += "The console application can be launched from the command line with one, two, or three arguments. If only one argument is specified, it is interpreted as the name of one of your custom project conversion groups. If two arguments are specified, the first argument is either a C# project file, folder, or file that you wish to convert, and the second argument is the folder that the converted C++ files will be written to or the path of the converted file for the single file conversion case.";
            else if (ProductKind.IsCSharpToPython)
                message += "The console application can be launched from the command line with one, two, or three arguments. If only one argument is specified, it is interpreted as the name of one of your custom project conversion groups. If two arguments are specified, the first argument is either a C# project file, folder, or file that you wish to convert, and the second argument is the folder that the converted Python files will be written to or the path of the converted file for the single file conversion case.";

            message += "\n\n" +  CommandLineInfo.CommandLineNotes;

            // The window title is used as the help dialog's caption, and the dialog is modal with
            // this window as owner.
            await new winHelp(this.Title, message).ShowDialog(this).ConfigureAwait(true);
        }

        /// <summary>
        /// The edition only changes when the registration dialog reports Proceed; closing it any
        /// other way leaves the menu and caption as they were.
        /// </summary>
        private async void Upgrade_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            var form = new winRegDetails();
            await form.ShowDialog(this).ConfigureAwait(true);
            if (form.Proceed)
            {
                // The flag is set before the two refresh calls so they run against the new
                // edition.
                Edition.IsFreeEdition = false;
                CustomizeMenuForEdition();
                SetMainCaption();
            }
        }

        private async void SourceFont_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // The current size is passed truncated to an int, so a box at 10.5 points opens the
            // dialog at 10.
            var form = new winFontDialog("Source Font", txtSnippetSource.FontFamily.Name, (int)txtSnippetSource.FontSize);
            await form.ShowDialog(this).ConfigureAwait(true);
            // An empty selected name is treated as no choice, and then nothing is applied or
            // saved; the check expects the dialog to leave a non-null name.
            if (form._selectedFontName.Length > 0)
            {
                txtSnippetSource.FontFamily = new FontFamily(form._selectedFontName);
                txtSnippetSource.FontSize = (double)form._selectedFontSize;
                // The chosen font is applied to the box first and then persisted, so it is used
                // again in later sessions.
                FontSettings.SaveSourceFont(form._selectedFontName, form._selectedFontSize); }
        }

        private async void OutputFont_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Same flow as the source font, but for the output box and its own saved setting.
            var form = new winFontDialog("Output Font", txtSnippetOutput.FontFamily.Name, (int)txtSnippetOutput.FontSize);
            await form.ShowDialog(this).ConfigureAwait(true);
            if (form._selectedFontName.Length > 0)
            {
                txtSnippetOutput.FontFamily = new FontFamily(form._selectedFontName);
                txtSnippetOutput.FontSize = (double)form._selectedFontSize;
                FontSettings.SaveOutputFont(form._selectedFontName, form._selectedFontSize); }
        }

        private void ctxSourceSelectAll_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => txtSnippetSource.SelectAll();
        private void ctxOutputSelectAll_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => txtSnippetOutput.SelectAll();

        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this method. This is the reverse of
        /// the upgrade path: the flag is set to free first, then the menu and caption are
        /// refreshed.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public void RevertToFreeEdition()
        {
            Edition.IsFreeEdition = true;
            CustomizeMenuForEdition();
            SetMainCaption();
        }

        private async void mnuEULA_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e) => await new winEUA(true).ShowDialog(this).ConfigureAwait(true);

        /// <summary>
        /// Toolbar buttons call the same helpers as the menu, but this insert handler does not
        /// check an enabled state before running.
        /// </summary>
        private async void cmdInsertFile_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => await InsertFileClick().ConfigureAwait(true);
        private async void cmdConvertSnippet_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => await SnippetConvert().ConfigureAwait(true);
        private async void cmdSaveSnippet_Click(object _p0, Avalonia.Interactivity.RoutedEventArgs e) => await SaveSnippetClick().ConfigureAwait(true);

        private void txtSnippetSource_TextChanged(object _p0, Avalonia.Controls.TextChangedEventArgs e)
        {
            // Text changes that happen before the window has loaded are ignored, so setting up the
            // initial text does not count as a user edit and leaves undo and the changed flag
            // untouched.
            if (this.IsLoaded)
            {
                EnableSourceCodeActions();
                _sourceTextChangedAtLeastOnce = true;
                // Undo is turned on in both the main menu and the context menu here, and nothing
                // in this handler turns it off again.
                mnuUndo.IsEnabled = true;
                ctxSourceUndo.IsEnabled = true;
            }
        }
        private void txtSnippetSource_GotFocus(object _p0, Avalonia.Input.GotFocusEventArgs e)
        {
            // Focus marks the source as the active side, enables only its context menu and clears
            // the output selection, so only one box shows a selection at a time.
            _lastFocusWasSnippetSource = true;
            txtSnippetSource.ContextMenu.IsEnabled = true;
            txtSnippetOutput.ContextMenu.IsEnabled = false;
            txtSnippetOutput.ClearSelection();
        }
        private void txtSnippetSource_PointerEntered(object _p0, Avalonia.Input.PointerEventArgs e)
        {
            // Hovering switches which context menu is enabled without changing the focus flag or
            // any selection, so a right-click over the unfocused box opens that box's own menu.
            txtSnippetSource.ContextMenu.IsEnabled = true;
            txtSnippetOutput.ContextMenu.IsEnabled = false;
        }

        private void txtSnippetOutput_GotFocus(object _p0, Avalonia.Input.GotFocusEventArgs e)
        {
            // Mirror of the source focus handler: the output becomes the search side, and the
            // source selection is cleared.
            _lastFocusWasSnippetSource = false;
            txtSnippetOutput.ContextMenu.IsEnabled = true;
            txtSnippetSource.ContextMenu.IsEnabled = false;
            txtSnippetSource.ClearSelection();
        }
        private void txtSnippetOutput_PointerEntered(object _p0, Avalonia.Input.PointerEventArgs e)
        {
            // Same hover rule as the source box, with the roles swapped.
            txtSnippetOutput.ContextMenu.IsEnabled = true;
            txtSnippetSource.ContextMenu.IsEnabled = false;
        }
    }
}
