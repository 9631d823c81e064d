/*
 * Shows a dialog for editing miscellaneous conversion options held in the shared Options object.
 * The constructor copies each current setting into a text box, radio-button pair or check box. The
 * OK handler checks three text inputs in a fixed order and stops at the first failure with a
 * message and focus on that box. When all pass, it writes every control back into Options, marks
 * the close as OK and closes. Cancel closes without writing anything, so CloseReason keeps its
 * Cancel default, and callers can read CloseReason after the window closes to tell whether the
 * options changed.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Interaction logic for winMiscOptions.xaml.
	/// </summary>
	internal partial class winMiscOptions : Window, ICloseReasonWindow
	{
	    public winMiscOptions()
	    {
	        // InitializeComponent has to run first because it creates every control the rest of
	        // the constructor reads and writes.
	        InitializeComponent();
	
	        // In the designer previewer the constructor stops here, so the preview shows the
	        // markup defaults and never reads Options.
	        if (Design.IsDesignMode)
	            return;
	
	        // This title is also passed to the help window built in cmdHelp_Click.
	        Title = "Miscellaneous Options";
	
	        txtConflictRenamingTag.Text = Options.RenamingUtil.ConflictRenamingTag;
	        // Putting the selection start at 0 leaves the caret at the beginning of the loaded
	        // tag.
	        txtConflictRenamingTag.SelectionStart = 0;
	        // Each tag position is a radio pair where exactly one button is set, and false selects
	        // the prefix button.
	        if (Options.RenamingUtil.ConflictRenamingTagIsSuffix)
	            optConflictRenamingSuffix.IsChecked = true;
	        else
	            optConflictRenamingPrefix.IsChecked = true;
	
	        txtKeywordRenamingTag.Text = Options.KeywordRenamingUtil.KeywordRenamingTag;
	        if (Options.KeywordRenamingUtil.KeywordRenamingTagIsSuffix)
	            optKeywordRenamingSuffix.IsChecked = true;
	        else
	            optKeywordRenamingPrefix.IsChecked = true;
	
	        // Any value other than NoExceptFalse selects the remove button, and OK only ever
	        // writes back one of these two values.
	        if (Options.OptionalThrows.ThrowsConversion == ThrowsClauseConversion.NoExceptFalse)
	            optNoExceptFalse.IsChecked = true;
	        else
	            optThrowsRemove.IsChecked = true;
	
	        // Both ReadOnlyFields and AllFields are tested explicitly, and any other value falls
	        // through to the None button.
	        if (Options.MiscUtil.FieldInitializations == FieldInitializationMode.ReadOnlyFields)
	            optFieldInitsReadOnly.IsChecked = true;
	        else if (Options.MiscUtil.FieldInitializations == FieldInitializationMode.AllFields)
	            optFieldInitsAllFields.IsChecked = true;
	        else
	            optFieldInitsNone.IsChecked = true;
	
	        // Each boolean option maps one-to-one onto a check box, and OK writes the same pairs
	        // back in reverse.
	        chkCreateRealStringLiterals.IsChecked = Options.MiscUtil.CreateRealStringLiterals;
	        chkCopyNonCodeFiles.IsChecked = Options.RenamingUtil.CopyNonCodeFiles;
	        chkUseSpacesInNestedGenericTags.IsChecked = Options.MiscUtil.UseSpacesInNestedTemplates;
	        chkKeepNamesForPureVirtualParameters.IsChecked = Options.MiscUtil.KeepNamesForPureVirtualParameters;
	        chkFunctionalInterfacesToFunctionPointers.IsChecked = Options.OptionalThrows.FunctionalInterfacesToFunctionPointers;
	        chkAddHelperClassesForExceptions.IsChecked = Options.MiscUtil.AddHelperClassesForExceptions;
	        chkAssumeImportJavaUtilForSnippetConversions.IsChecked = Options.UsingNamespace.AssumeImportJavaUtil;
	        chkAssumeImportJavaUtilConcurrentForSnippetConversions.IsChecked = Options.UsingNamespace.AssumeImportJavaUtilConcurrent;
	        chkAssumeImportJavaUtilFunctionForSnippetConversions.IsChecked = Options.UsingNamespace.AssumeImportJavaUtilFunction;
	        chkAssumeImportJavaUtilStreamForSnippetConversions.IsChecked = Options.UsingNamespace.AssumeImportJavaUtilStream;
	        chkFundamentalTypeParamsToConstReference.IsChecked = Options.MiscUtil.FundamentalTypeParamsToConstReference;
	        chkStringParamsToConstReference.IsChecked = Options.MiscUtil.StringParamsToConstReference;
	        chkConvertCloseableCloseToDestructor.IsChecked = Options.OptionalThrows.CloseableCloseToDestructor;
	        chkGenerateCPlusMainFunction.IsChecked = Options.MiscUtil.GenerateMainFunction;
	        chkKeepConsoleOpenForCommandLineConversions.IsChecked = Options.RenamingUtil.KeepConsoleOpen;
	        // The text fields are loaded as stored; trimming happens only when they are saved.
	        txtModuleExtension.Text = Options.MiscUtil.ModuleExtension;
	        txtIgnoreImports.Text = Options.UsingNamespace.IgnoreImports;
	    }
	
	    /// <summary>
	    /// Closing here writes nothing to Options, and CloseReason stays at its initial Cancel
	    /// value.
	    /// </summary>
	    private void cmdCancel_Click(object sender, RoutedEventArgs e)
	    {
	        Close();
	    }
	
		/// <summary>
		/// The three checks run in order, and only the first failure is reported. Each message
		/// dialog is awaited before focus moves, so the caret lands in the offending box after the
		/// user dismisses the message.
		/// </summary>
		private async void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			// The conflict tag is trimmed both here and when it is saved, so leading or trailing
			// spaces are never validated or stored.
			if (!Options.RenamingUtil.IsValidConflictRenamingTag(txtConflictRenamingTag.Text.Trim()))
			{
				await MessageDialog.ShowAsync(this, "Enter a conflict renaming tag.");
				txtConflictRenamingTag.Focus();
			}
			else if (Options.KeywordRenamingUtil.IsValidKeywordRenamingTag(txtKeywordRenamingTag.Text.Trim(), txtConflictRenamingTag.Text.Trim(), out bool conflicting) == false)
			{
				// The validator reports through the out flag whether the failure came from a clash
				// with the conflict tag, and that flag chooses which message is shown. The
				// conflict tag passed in is the trimmed text, the same value that is later saved.
				if (conflicting)
				{
					await MessageDialog.ShowAsync(this, "The keyword renaming tag cannot be identical to the conflict renaming tag.");
					txtKeywordRenamingTag.Focus();
				}
				else
				{
					await MessageDialog.ShowAsync(this, "Enter a keyword renaming tag.");
					txtKeywordRenamingTag.Focus();
				}
			}
			else if (string.IsNullOrWhiteSpace(txtModuleExtension.Text))
			{
				// The module extension only has to contain a non-whitespace character here. The
				// value is trimmed when it is saved, so an entry of " .ixx " is stored as ".ixx".
				await MessageDialog.ShowAsync(this, "Enter a C++20 module file extension.");
				txtModuleExtension.Focus();
			}
			else
			{
				// save options
				Options.RenamingUtil.ConflictRenamingTag = txtConflictRenamingTag.Text.Trim();
				// IsChecked is a nullable bool, and ?? false treats an unset state as unchecked.
				// For a radio pair this means prefix is saved whenever the suffix button is not
				// checked.
				Options.RenamingUtil.ConflictRenamingTagIsSuffix = optConflictRenamingSuffix.IsChecked ?? false;

				Options.KeywordRenamingUtil.KeywordRenamingTag = txtKeywordRenamingTag.Text.Trim();
				// The keyword tag is saved trimmed, matching the trimmed value it was just
				// validated with.
				Options.KeywordRenamingUtil.KeywordRenamingTagIsSuffix = optKeywordRenamingSuffix.IsChecked ?? false;

				// Unless the noexcept(false) button is checked, the throws clause setting is saved
				// as Remove.
				if (optNoExceptFalse.IsChecked ?? false)
					Options.OptionalThrows.ThrowsConversion = ThrowsClauseConversion.NoExceptFalse;
				else
					Options.OptionalThrows.ThrowsConversion = ThrowsClauseConversion.Remove;

				// These checks run in the same order as the constructor's, so a value loaded from
				// Options is saved back unchanged if the user leaves it alone.
				if (optFieldInitsReadOnly.IsChecked ?? false)
					Options.MiscUtil.FieldInitializations = FieldInitializationMode.ReadOnlyFields;
				else if (optFieldInitsAllFields.IsChecked ?? false)
					Options.MiscUtil.FieldInitializations = FieldInitializationMode.AllFields;
				else
					Options.MiscUtil.FieldInitializations = FieldInitializationMode.None;

				// Every check box is read with ?? false, so a null IsChecked is stored as false.
				Options.MiscUtil.CreateRealStringLiterals = chkCreateRealStringLiterals.IsChecked ?? false;
				Options.RenamingUtil.CopyNonCodeFiles = chkCopyNonCodeFiles.IsChecked ?? false;
				Options.MiscUtil.UseSpacesInNestedTemplates = chkUseSpacesInNestedGenericTags.IsChecked ?? false;
				Options.MiscUtil.KeepNamesForPureVirtualParameters = chkKeepNamesForPureVirtualParameters.IsChecked ?? false;
				Options.OptionalThrows.FunctionalInterfacesToFunctionPointers = chkFunctionalInterfacesToFunctionPointers.IsChecked ?? false;
				Options.MiscUtil.AddHelperClassesForExceptions = chkAddHelperClassesForExceptions.IsChecked ?? false;
				Options.UsingNamespace.AssumeImportJavaUtil = chkAssumeImportJavaUtilForSnippetConversions.IsChecked ?? false;
				Options.UsingNamespace.AssumeImportJavaUtilConcurrent = chkAssumeImportJavaUtilConcurrentForSnippetConversions.IsChecked ?? false;
				Options.UsingNamespace.AssumeImportJavaUtilFunction = chkAssumeImportJavaUtilFunctionForSnippetConversions.IsChecked ?? false;
				Options.UsingNamespace.AssumeImportJavaUtilStream = chkAssumeImportJavaUtilStreamForSnippetConversions.IsChecked ?? false;
				Options.MiscUtil.FundamentalTypeParamsToConstReference = chkFundamentalTypeParamsToConstReference.IsChecked ?? false;
				Options.MiscUtil.StringParamsToConstReference = chkStringParamsToConstReference.IsChecked ?? false;
				Options.OptionalThrows.CloseableCloseToDestructor = chkConvertCloseableCloseToDestructor.IsChecked ?? false;
				Options.MiscUtil.GenerateMainFunction = chkGenerateCPlusMainFunction.IsChecked ?? false;
				Options.RenamingUtil.KeepConsoleOpen = chkKeepConsoleOpenForCommandLineConversions.IsChecked ?? false;
				// The extension passed the whitespace check above, so the stored trimmed value is
				// never empty.
				Options.MiscUtil.ModuleExtension = txtModuleExtension.Text.Trim();


				// The ignore-imports text is not validated, so an empty or whitespace-only entry
				// is stored as an empty string.
				Options.UsingNamespace.IgnoreImports = txtIgnoreImports.Text.Trim();

				// CloseReason is set before Close so that it already reads OK when the caller
				// inspects it after the window closes.
				CloseReason = EnumCloseReason.OK;
				Close();
			}
		}

	    /// <summary>
	    /// CloseReason implements ICloseReasonWindow and starts as Cancel. Its setter is private,
	    /// and only the successful OK path changes it.
	    /// </summary>
	    public EnumCloseReason CloseReason
	    {
	        get; private set;
	    } = EnumCloseReason.Cancel;

	    /// <summary>
	    /// Builds a help window from this dialog's title and a fixed description of each option,
	    /// then shows it modally with this window as owner.
	    /// </summary>
	    public async void cmdHelp_Click(object sender, RoutedEventArgs e)
	    {
	        winHelp dlgHelp = new winHelp(Title, @"• Renaming tag for code element conflicts: Java to C++ Converter must occasionally rename class members to avoid conflicts. You can choose your own renaming tag and whether to place it at the beginning or end of the original name.

• Renaming tag for C++ keyword conflicts: Java to C++ Converter must occasionally rename identifiers that are keywords in C++. You can choose your own renaming tag and whether to place it at the beginning or end of the original name when this is necessary.

• Conversion of method 'throws' clause: The Java throws clause is removed by default, but you can also choose to convert to noexcept(false). Note that the C++ 'throw' clause has been deprecated since C++11.

• Field initializations in constructors: By default, the converter moves final instance field initializations within constructors to the constructor init list. You can also choose to move all instance field initializations within constructors to the init list or to leave all initializations within the constructor body.

• Use 's' suffix for string literals: Select this option if you want to use true string literals (instead of char array literals).

• Copy non-code files in folder conversions: By default, the converter does not copy non-code files in folder conversions. If you select this option, all non-code files are copied to the target folder.

• Use spaces in nested template closing angle brackets: Check this preference if you are targeting C++ compilers which require spaces in nested template closing angle brackets (e.g., A<B<C> > instead of A<B<C>>).

• Preserve names for pure virtual parameters: By default, Java to C++ Converter includes the parameter names for pure virtual method parameters. Uncheck this if you don't want the original name included (this is optional in C++).

• Convert Java functional interfaces to C++ function pointers: By default, Java to C++ Converter converts functional interfaces to C++ function pointers if the functional interface has no default, static, or Object overriding methods.

• Add helper classes for unconverted exceptions: By default, the converter adds helper classes which inherit from std::exception for each unconverted exception.

• Assume 'import java.util.*' for snippet conversions: By default, the converter assumes that the original Java code has an 'import java.util.*' statement for code snippet conversions, unless you uncheck this option.

• Assume 'import java.util.concurrent*' for snippet conversions: By default, the converter assumes that the original Java code has an 'import java.util.concurrent.*' statement for code snippet conversions, unless you uncheck this option.

• Assume 'import java.util.function.*' for snippet conversions: By default, the converter assumes that the original Java code has an 'import java.util.function.*' statement for code snippet conversions, unless you uncheck this option.

• Assume 'import java.util.stream.*' for snippet conversions: By default, the converter assumes that the original Java code has an 'import java.util.stream.*' statement for code snippet conversions, unless you uncheck this option.

• Convert fundamental type parameters to const references: For C++ output, the converter converts fundamental type parameters to by value parameters by default.

• Convert string parameters to const references: Select this option to have the converter convert string parameters to const references.

• Convert java.io.Closeable.close methods to destructors: Check this option if you want Java close methods for classes implementing the java.io.Closeable interface to convert to C++ destructors.

• Generate a C++ 'main' function to call the original 'main' method, if found: By default, if the converter finds a Java main method, then a C++ main function is generated which calls the converted original main class method.

• C++20 module file extension: By default, the converter uses "".cpp"" for C++20 module file extensions, but you can change this to a non-standard file extension.

• Omit conversion of 'import' statements starting with: By default, the converter omits the conversion of 'import' statements for package names beginning with 'java' and 'javax', but you can add to these or remove them.");
	        // Awaiting keeps this handler pending until the help window closes; nothing runs
	        // afterwards, and no option is changed by viewing help.
	        await dlgHelp.ShowDialog(this);
	    }
	}
}
