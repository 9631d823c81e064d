/*
 * Builds the main window's whole visual tree in code: a menu bar, a toolbar, a thin rule and a
 * two-tab control, all stacked in one DockPanel. InitializeLayout first creates a NameScope, then
 * calls the builder for the menu, the toolbar and each tab. Each builder creates controls, stores
 * them in fields, attaches click and other handlers, and registers names through RegisterNamed.
 * The factory helpers at the end apply the shared style classes, icons, shortcuts and tab indexes.
 * Every builder writes into layoutNameScope, so the scope must exist before any builder runs, and
 * all names must be registered before the scope is completed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Dorbevo;

namespace Dorbevo
{
    internal partial class winMain : Window
    {
        /// <summary>
        /// Prefix for every bitmap in this window, the window icon as well as menu and toolbar
        /// icons. CreateIcon appends a bare file name, so "icons8-file-24.png" resolves to this
        /// prefix followed by that name.
        /// </summary>
        private const string ImageFolder = "avares://AvaloniaImages/Images/";

        /// <summary>
        /// Holds every control registered by name while the layout is built. It is null until
        /// InitializeLayout runs, so RegisterNamed, and every builder that calls it, must only run
        /// after that point.
        /// </summary>
        private NameScope layoutNameScope;

        /// <summary>
        /// Main-menu items, options and separators, assigned inline while CreateMainMenu adds them
        /// to their headers. They stay null until InitializeLayout has run.
        /// </summary>
        private MenuItem mnuInsertFile;
        private MenuItem mnuSave;
        private MenuItem mnuFileEncoding;
        private MenuItem mnuExportOptions;
        private MenuItem mnuImportOptions;
        private MenuItem mnuBackupAndResetOptionsToDefault;
        private MenuItem mnuCut;
        private MenuItem mnuCopy;
        private MenuItem mnuPaste;
        private MenuItem mnuUndo;
        private MenuItem mnuClear;
        private MenuItem mnuCopyAllConvertedCodeViaMainMenu;
        private MenuItem mnuSearchOptionDialogs;
        private MenuItem mnuFind;
        private MenuItem mnuFindAgain;
        private MenuItem mnuUIPreferences;
        private MenuItem mnuSourceFont;
        private MenuItem mnuOutputFont;
        private ToggleSwitch chkSyncScrolling;
        private MenuItem mnuOptions;
        private MenuItem mnuCPlusTargetOutput;
        private RadioButton optHeaderAndCPPFiles;
        private RadioButton optHeaderFilesOnly;
        private RadioButton optModules;
        private Separator mnuSeparatorAfterCPlusTargetOutput;
        private MenuItem mnuOptionsMenuSearchOptionDialogs;
        private MenuItem mnuConvertGroup;
        private MenuItem mnuMainMenuTests;
        private MenuItem mnuUpgrade;
        private Separator mnuSeparatorAfterBuyAndUnlock;
        private MenuItem mnuUpdates;
        private MenuItem mnuEULA;
        private MenuItem mnuWebsite;
        private MenuItem mnuContactSupport;
        private MenuItem mnuDiagnostics;
        private MenuItem mnuCommandLineConversion;
        private MenuItem mnuAbout;

        /// <summary>
        /// Toolbar buttons, assigned by CreateToolbar. Each is also registered in the name scope
        /// under the same name as the field.
        /// </summary>
        private Button tbConvert;
        private Button tbSearchOptions;
        private Button tbPaste;
        private Button tbInsertFile;
        private Button tbCopyAllConvertedCode;
        private Button tbErase;
        private Button tbSave;
        private Button tbFind;
        private Button tbHelp;
        private Button tbNewBuild;
        private Button tbUpgrade;

        private TabControl tabMain;

        /// <summary>
        /// Controls of the Folder Converter tab, including the history grid's context-menu items.
        /// All are assigned by CreateFolderConverterTab.
        /// </summary>
        private RadioButton optProject;
        private RadioButton optFolder;
        private Label lblSource;
        private Label lblTarget;
        private Button cmdProjectBrowse;
        private Button cmdSourceFolderBrowse;
        private Button cmdOutputFolderBrowse;
        private Button cmdConvertAggregate;
        private ComboBox cboProjectSource;
        private ComboBox cboFolderSource;
        private TextBox txtTarget;
        private HyperlinkButton linkViewOutputFolder;
        private HyperlinkButton linkConversionMessages;
        private HyperlinkButton linkCompare;
        private Label lblConversionHistory;
        private DataGrid grdHistory;
        private MenuItem ctxLaunchProject;
        private MenuItem ctxViewDestinationFolder;
        private MenuItem ctxRepeatConversion;
        private MenuItem ctxCompareConvertedCodeToOriginalCode;
        private MenuItem ctxConversionMessages;
        private MenuItem ctxDeleteFromList;
        private MenuItem ctxClearEntireList;

        /// <summary>
        /// Controls of the Snippet Converter tab and the context menus of its two text boxes. All
        /// are assigned by CreateSnippetConverterTab.
        /// </summary>
        private Button cmdInsertFile;
        private Button cmdConvertSnippet;
        private Button cmdOutputCopyAll;
        private Button cmdSaveSnippet;
        private TextBox txtSnippetSource;
        private MenuItem ctxConvertSnippet;
        private MenuItem ctxConvertSnippetUsingDefaultOptions;
        private MenuItem ctxInsertFile;
        private MenuItem ctxSourceSelectAll;
        private MenuItem ctxSourceClear;
        private MenuItem ctxTests1;
        private MenuItem ctxTests2;
        private MenuItem ctxTests3;
        private MenuItem ctxSamples;
        private MenuItem ctxSourceFont;
        private MenuItem ctxSourceCut;
        private MenuItem ctxSourceCopy;
        private MenuItem ctxSourcePaste;
        private MenuItem ctxSourceUndo;
        private TextBox txtSnippetOutput;
        private MenuItem ctxOutputSelectAll;
        private MenuItem ctxOutputCopyAll;
        private MenuItem ctxOutputClear;
        private MenuItem ctxOutputCopySelected;
        private MenuItem ctxOutputSave;
        private MenuItem ctxOutputFont;

        /// <summary>
        /// Entry point for building the window. All the layout work is delegated to
        /// InitializeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            // Created before any builder runs, because every RegisterNamed call inside the
            // builders writes into this scope and would fail on a null field.
            layoutNameScope = new NameScope();

            Width = 780;
            Height = 540;
            // The minimum size keeps the toolbar and the snippet grid usable. The grid needs at
            // least 150 + 3 + 150 pixels for its columns, plus room for the docked panels around
            // it.
            MinWidth = 780;
            MinHeight = 500;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Loads the icon from an embedded asset URI. A missing asset makes AssetLoader.Open
            // throw while the window is being constructed.
            Icon = new WindowIcon(AssetLoader.Open(new Uri(ImageFolder + "icons8-convert-96.png")));

            var mainPanel = new DockPanel();
            // The background is bound as a dynamic resource, so it follows the current value of
            // "MainPanelBackColor" in the resource tree, such as a theme change, without
            // rebuilding the panel.
            mainPanel.Bind(Panel.BackgroundProperty, new DynamicResourceExtension("MainPanelBackColor"));
            Content = mainPanel;

            // Children dock in the order they are added. The menu, toolbar and rule all stack at
            // the top in that order, and the tab control, added last, fills what is left.
            mainPanel.Children.Add(CreateMainMenu());
            mainPanel.Children.Add(CreateToolbar());

            // A half-pixel rule drawn between the toolbar and the tabs. It is docked to the top
            // like the items above it, so it sits directly under the toolbar.
            var separatorLine = new Rectangle { Fill = new ImmutableSolidColorBrush(0xFFDCDCDC), Height = 0.5 };
            DockPanel.SetDock(separatorLine, Dock.Top);
            mainPanel.Children.Add(separatorLine);

            // As the DockPanel's last child, the tab control takes all the remaining space when
            // LastChildFill is at its default of true. The Dock.Top setting then only matters if
            // that default changes.
            tabMain = RegisterNamed(new TabControl(), "tabMain");
            DockPanel.SetDock(tabMain, Dock.Top);
            // The Folder Converter tab is added first, so it is index 0 and the tab shown
            // initially. The Snippet Converter tab is index 1.
            tabMain.Items.Add(CreateFolderConverterTab());
            tabMain.Items.Add(CreateSnippetConverterTab());
            mainPanel.Children.Add(tabMain);

            // Label targets can only be set after CreateFolderConverterTab has assigned both the
            // labels and the inputs. Earlier, these fields are null. The target gives a label's
            // access key focus to its control, so the "_Target folder" mnemonic moves focus into
            // txtTarget.
            lblSource.Target = cboFolderSource;
            lblTarget.Target = txtTarget;

            // Attaching the scope to the window lets lookups by name from the window find the
            // registered controls. Complete is called last because a completed Avalonia NameScope
            // rejects further registrations.
            NameScope.SetNameScope(this, layoutNameScope);
            layoutNameScope.Complete();
        }

        private Menu CreateMainMenu()
        {
            // Builds the menu bar from top-level headers. Each header comes from CreateMenuHeader
            // and is filled with items from CreateMenuItem, which both registers each item and
            // stores it in its field in the same expression.
            var menu = new Menu();
            DockPanel.SetDock(menu, Dock.Top);
            menu.Classes.Add("DorbevoMainMenu");

            var fileMenu = CreateMenuHeader("_File");
            fileMenu.Items.Add(mnuInsertFile = CreateMenuItem("mnuInsertFile", "_Insert File...", mnuInsertFile_Click, null, "icons8-file-24.png"));
            fileMenu.Items.Add(mnuSave = CreateMenuItem("mnuSave", "_Save Snippet Output...", mnuSave_Click, "Ctrl+S", "icons8-save-24.png"));
            fileMenu.Items.Add(mnuFileEncoding = CreateMenuItem("mnuFileEncoding", "_File Encoding...", mnuFileEncoding_Click));
            fileMenu.Items.Add(new Separator());
            fileMenu.Items.Add(mnuExportOptions = CreateMenuItem("mnuExportOptions", "Export Options to File...", mnuExportOptions_Click));
            fileMenu.Items.Add(mnuImportOptions = CreateMenuItem("mnuImportOptions", "Import Options from File...", mnuImportOptions_Click));
            fileMenu.Items.Add(mnuBackupAndResetOptionsToDefault = CreateMenuItem("mnuBackupAndResetOptionsToDefault", "Backup & Reset Options to Default...", mnuBackupAndResetOptionsToDefault_Click));
            fileMenu.Items.Add(new Separator());
            // Exit passes a null name, so it is neither registered in the name scope nor kept in a
            // field. Only its click handler and its Alt+F4 label tie it to the window.
            fileMenu.Items.Add(CreateMenuItem(null, "E_xit", mnuExit_Click, "Alt+F4"));
            menu.Items.Add(fileMenu);

            var editMenu = CreateMenuHeader("_Edit");
            editMenu.Items.Add(mnuCut = CreateMenuItem("mnuCut", "Cu_t", mnuCut_Click, "Ctrl+X", "icons8-cut-24.png"));
            editMenu.Items.Add(mnuCopy = CreateMenuItem("mnuCopy", "_Copy", mnuCopy_Click, "Ctrl+C", "icons8-copy-24.png"));
            editMenu.Items.Add(mnuPaste = CreateMenuItem("mnuPaste", "_Paste", mnuPaste_Click, "Ctrl+V", "icons8-paste-24.png"));
            // Undo has a shortcut but no icon, so only the first four CreateMenuItem arguments are
            // given, and the icon slot keeps its null default.
            editMenu.Items.Add(mnuUndo = CreateMenuItem("mnuUndo", "_Undo", mnuUndo_Click, "Ctrl+Z"));
            editMenu.Items.Add(new Separator());
            editMenu.Items.Add(mnuClear = CreateMenuItem("mnuClear", "C_lear Original & Converted Code", mnuClear_Click, null, "icons8-eraser-24.png"));
            editMenu.Items.Add(mnuCopyAllConvertedCodeViaMainMenu = CreateMenuItem("mnuCopyAllConvertedCodeViaMainMenu", "Copy _All Converted Code", mnuCopyAllConvertedCodeViaMainMenu_Click, null, "icons8-select-all-24.png"));
            menu.Items.Add(editMenu);

            var searchMenu = CreateMenuHeader("_Search");
            // SearchOptions_Click is shared by this item, by the same item in the Conversion
            // Options menu and by the tbSearchOptions toolbar button. All three open the same
            // dialog flow.
            searchMenu.Items.Add(mnuSearchOptionDialogs = CreateMenuItem("mnuSearchOptionDialogs", "_Search Option Dialogs...", SearchOptions_Click, null, "icons8-settings-24.png"));
            searchMenu.Items.Add(new Separator());
            searchMenu.Items.Add(mnuFind = CreateMenuItem("mnuFind", "_Find in Code Snippet...", mnuFind_Click, "Ctrl+F", "icons8-search-24.png"));
            searchMenu.Items.Add(mnuFindAgain = CreateMenuItem("mnuFindAgain", "Find Again", mnuFindAgain_Click, "F3"));
            menu.Items.Add(searchMenu);

            // This header is registered by name directly, because CreateMenuHeader does not
            // register. Only the headers wrapped in RegisterNamed here can be looked up through
            // the scope.
            mnuUIPreferences = RegisterNamed(CreateMenuHeader("_UI Preferences"), "mnuUIPreferences");
            mnuUIPreferences.Items.Add(mnuSourceFont = CreateMenuItem("mnuSourceFont", "Snippet _Source Font...", SourceFont_Click));
            mnuUIPreferences.Items.Add(mnuOutputFont = CreateMenuItem("mnuOutputFont", "Snippet _Output Font...", OutputFont_Click));
            mnuUIPreferences.Items.Add(new Separator());
            // The toggle is placed directly as a menu entry and has no handler attached here. Its
            // state is read or wired up by other code of this class.
            mnuUIPreferences.Items.Add(chkSyncScrolling = RegisterNamed(new ToggleSwitch { Content = "Synchronized Snippet Scrolling" }, "chkSyncScrolling"));
            menu.Items.Add(mnuUIPreferences);

            mnuOptions = RegisterNamed(CreateMenuHeader("Conversion _Options"), "mnuOptions");
            // Passing null for the click handler makes this item only a submenu container for the
            // three radio buttons below.
            mnuCPlusTargetOutput = CreateMenuItem("mnuCPlusTargetOutput", "Output", null);
            // The three radio buttons share the group name "CPlusTargetOutput", so checking one
            // unchecks the other two even though they sit inside a menu rather than a panel.
            mnuCPlusTargetOutput.Items.Add(optHeaderAndCPPFiles = RegisterNamed(new RadioButton { Content = ".h and .cpp files", GroupName = "CPlusTargetOutput" }, "optHeaderAndCPPFiles"));
            mnuCPlusTargetOutput.Items.Add(optHeaderFilesOnly = RegisterNamed(new RadioButton { Content = "Header files only", GroupName = "CPlusTargetOutput" }, "optHeaderFilesOnly"));
            mnuCPlusTargetOutput.Items.Add(optModules = RegisterNamed(new RadioButton { Content = "Modules", GroupName = "CPlusTargetOutput" }, "optModules"));
            mnuOptions.Items.Add(mnuCPlusTargetOutput);
            // The separator is registered by name, unlike the anonymous separators, so other code
            // can find it in the scope along with the output submenu above it.
            mnuOptions.Items.Add(mnuSeparatorAfterCPlusTargetOutput = RegisterNamed(new Separator(), "mnuSeparatorAfterCPlusTargetOutput"));
            mnuOptions.Items.Add(mnuOptionsMenuSearchOptionDialogs = CreateMenuItem("mnuOptionsMenuSearchOptionDialogs", "_Search Option Dialogs...", SearchOptions_Click, null, "icons8-settings-24.png"));
            mnuOptions.Items.Add(new Separator());
            menu.Items.Add(mnuOptions);

            // The Convert Group and Tests headers are added with no children here. They are
            // registered by name, so code elsewhere can find and fill them.
            menu.Items.Add(mnuConvertGroup = RegisterNamed(CreateMenuHeader("Convert _Group"), "mnuConvertGroup"));
            menu.Items.Add(mnuMainMenuTests = RegisterNamed(CreateMenuHeader("Tests"), "mnuMainMenuTests"));

            var helpMenu = CreateMenuHeader("_Help");
            // Upgrade_Click is shared with the tbUpgrade toolbar button, so both entry points run
            // the same handler.
            helpMenu.Items.Add(mnuUpgrade = CreateMenuItem("mnuUpgrade", "Upgrade to the Premium Edition...", Upgrade_Click, null, "icons8-plus-24.png"));
            helpMenu.Items.Add(mnuSeparatorAfterBuyAndUnlock = RegisterNamed(new Separator(), "mnuSeparatorAfterBuyAndUnlock"));
            helpMenu.Items.Add(mnuUpdates = CreateMenuItem("mnuUpdates", "_Get the Newest Version...", mnuUpdates_Click, null, "icons8-synchronize-24.png"));
            helpMenu.Items.Add(mnuEULA = CreateMenuItem("mnuEULA", "_License Agreement...", mnuEULA_Click));
            helpMenu.Items.Add(new Separator());
            helpMenu.Items.Add(mnuWebsite = CreateMenuItem("mnuWebsite", "Our _Website...", mnuWebSite_Click));
            helpMenu.Items.Add(mnuContactSupport = CreateMenuItem("mnuContactSupport", "_Contact Support...", mnuContactSupport_Click));
            helpMenu.Items.Add(mnuDiagnostics = CreateMenuItem("mnuDiagnostics", "_Diagnostics...", mnuDiagnostics_Click));
            helpMenu.Items.Add(mnuCommandLineConversion = CreateMenuItem("mnuCommandLineConversion", "Command Line Conversion...", mnuCommandLineConversion_Click));
            helpMenu.Items.Add(new Separator());
            helpMenu.Items.Add(mnuAbout = CreateMenuItem("mnuAbout", "_About...", mnuAbout_Click));
            menu.Items.Add(helpMenu);

            return menu;
        }

        private DockPanel CreateToolbar()
        {
            // The toolbar is a DockPanel rather than a StackPanel, so the Upgrade button can be
            // pushed to the far right while the icon buttons line up from the left.
            var toolbar = new DockPanel();
            DockPanel.SetDock(toolbar, Dock.Top);
            toolbar.Bind(Panel.BackgroundProperty, new DynamicResourceExtension("ToolbarBackColor"));

            // Each icon button is docked to the left, so the buttons appear left to right in the
            // order they are added here.
            toolbar.Children.Add(tbConvert = CreateToolbarButton("tbConvert", "Convert", tbConvert_Click, "icons8-support-24.png"));
            toolbar.Children.Add(tbSearchOptions = CreateToolbarButton("tbSearchOptions", "Search option dialogs", SearchOptions_Click, "icons8-settings-24.png"));
            toolbar.Children.Add(tbPaste = CreateToolbarButton("tbPaste", "Paste code snippet", tbPaste_Click, "icons8-paste-24.png"));
            toolbar.Children.Add(tbInsertFile = CreateToolbarButton("tbInsertFile", "Insert file", tbInsertFile_Click, "icons8-file-24.png"));
            toolbar.Children.Add(tbCopyAllConvertedCode = CreateToolbarButton("tbCopyAllConvertedCode", "Copy all converted code", tbCopyAllConvertedCode_Click, "icons8-select-all-24.png"));
            toolbar.Children.Add(tbErase = CreateToolbarButton("tbErase", "Clear", tbErase_Click, "icons8-eraser-24.png"));
            toolbar.Children.Add(tbSave = CreateToolbarButton("tbSave", "Save output", tbSave_Click, "icons8-save-24.png"));
            toolbar.Children.Add(tbFind = CreateToolbarButton("tbFind", "Find", tbFind_Click, "icons8-search-24.png"));
            toolbar.Children.Add(tbHelp = CreateToolbarButton("tbHelp", "Help for the current tab", tbHelp_Click, "icons8-help-24.png"));
            toolbar.Children.Add(tbNewBuild = CreateToolbarButton("tbNewBuild", "Get the newest version", tbNewBuild_Click, "icons8-synchronize-24.png"));

            // The Upgrade button is built by hand because it shows an icon and a text label, while
            // CreateToolbarButton only produces icon-only buttons. It is the toolbar's last child
            // and therefore fills the remaining width. Right alignment keeps its content at the
            // right edge instead of centred in that space.
            tbUpgrade = RegisterNamed(new Button { HorizontalAlignment = HorizontalAlignment.Right }, "tbUpgrade");
            DockPanel.SetDock(tbUpgrade, Dock.Right);
            tbUpgrade.Classes.Add("DorbevoToolbarButton");
            tbUpgrade.Click += Upgrade_Click;
            var upgradePanel = new StackPanel { Orientation = Orientation.Horizontal };
            upgradePanel.Children.Add(CreateIcon("icons8-plus-24.png"));
            var upgradeLabel = new Label { Content = "Upgrade to the Premium Edition", FontWeight = FontWeight.SemiBold };
            // The label's foreground is a dynamic resource, so it tracks "MainColorText" the same
            // way the panel backgrounds track their resources.
            upgradeLabel.Bind(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("MainColorText"));
            upgradePanel.Children.Add(upgradeLabel);
            tbUpgrade.Content = upgradePanel;
            toolbar.Children.Add(tbUpgrade);

            return toolbar;
        }

        private TabItem CreateFolderConverterTab()
        {
            // TabIndex 0 on the tab header puts it before the Snippet Converter tab, which uses 1,
            // in keyboard order.
            var tab = new TabItem { Header = "Folder Converter", TabIndex = 0 };
            tab.Classes.Add("DorbevoTabItem");
            var tabPanel = new DockPanel { Margin = new Thickness(0, 6, 0, 0) };
            tab.Content = tabPanel;

            // The source panel is a three-column row. The labels dock left, the browse buttons
            // dock right, and the input column, added last, fills the width between them. The
            // button panel must be added before the input panel, or the inputs would no longer be
            // the filling last child.
            var sourcePanel = new DockPanel();
            DockPanel.SetDock(sourcePanel, Dock.Top);

            var labelPanel = new StackPanel { Margin = new Thickness(0, 2, 0, 3), Orientation = Orientation.Vertical };
            DockPanel.SetDock(labelPanel, Dock.Left);
            // Both radio buttons share the "ConversionType" group, so project mode and folder mode
            // are mutually exclusive.
            labelPanel.Children.Add(optProject = RegisterNamed(new RadioButton { GroupName = "ConversionType", TabIndex = 1, Content = "_Project or solution", Margin = new Thickness(0, 3, 3, 3) }, "optProject"));
            labelPanel.Children.Add(optFolder = RegisterNamed(new RadioButton { GroupName = "ConversionType", TabIndex = 2, Content = "_Source folder", Margin = new Thickness(0, 3, 3, 3) }, "optFolder"));
            // The source label has no access key, unlike the others. Its Target is set to
            // cboFolderSource later in InitializeLayout, once that combo box exists.
            labelPanel.Children.Add(lblSource = RegisterNamed(new Label { Content = "...source...", Margin = new Thickness(0, 6, 3, 6) }, "lblSource"));
            labelPanel.Children.Add(lblTarget = RegisterNamed(new Label { Content = "_Target folder", Margin = new Thickness(0, 6, 3, 3) }, "lblTarget"));
            sourcePanel.Children.Add(labelPanel);

            var buttonPanel = new StackPanel { Margin = new Thickness(3, 1, 0, 0), Orientation = Orientation.Vertical };
            DockPanel.SetDock(buttonPanel, Dock.Right);
            // Tab indexes 1 to 9 run through the radio buttons, then the three inputs, then these
            // four buttons. Keyboard focus therefore moves down the input column before it reaches
            // the buttons on the right. The project Browse button gets no click handler here.
            buttonPanel.Children.Add(cmdProjectBrowse = CreateButton("cmdProjectBrowse", 6, "_Browse...", new Thickness(0, 3, 0, 3), null));
            ToolTip.SetTip(cmdProjectBrowse, "Browse for source project");
            buttonPanel.Children.Add(cmdSourceFolderBrowse = CreateButton("cmdSourceFolderBrowse", 7, "_Browse...", new Thickness(0, 3, 0, 3), cmdSourceFolderBrowse_Click));
            ToolTip.SetTip(cmdSourceFolderBrowse, "Browse for source folder");
            buttonPanel.Children.Add(cmdOutputFolderBrowse = CreateButton("cmdOutputFolderBrowse", 8, "B_rowse...", new Thickness(0, 3, 0, 3), cmdOutputFolderBrowse_Click));
            ToolTip.SetTip(cmdOutputFolderBrowse, "Browse for output folder");
            buttonPanel.Children.Add(cmdConvertAggregate = CreateButton("cmdConvertAggregate", 9, "Con_vert", new Thickness(0, 3, 0, 3), cmdConvertAggregate_Click));
            sourcePanel.Children.Add(buttonPanel);

            var inputPanel = new StackPanel { Margin = new Thickness(2, 2, 2, 2), Orientation = Orientation.Vertical };
            DockPanel.SetDock(inputPanel, Dock.Right);
            // Both combo boxes are editable, so a path can be typed in as well as picked from the
            // list. The fixed height of 25 keeps the rows aligned with the labels and buttons
            // beside them.
            inputPanel.Children.Add(cboProjectSource = RegisterNamed(new ComboBox { IsEditable = true, Text = "", HorizontalAlignment = HorizontalAlignment.Stretch, Height = 25, TabIndex = 3, Margin = new Thickness(3, 3, 3, 3) }, "cboProjectSource"));
            inputPanel.Children.Add(cboFolderSource = RegisterNamed(new ComboBox { IsEditable = true, Text = "", HorizontalAlignment = HorizontalAlignment.Stretch, Height = 25, TabIndex = 4, Margin = new Thickness(3, 3, 3, 3) }, "cboFolderSource"));
            txtTarget = RegisterNamed(new TextBox { Text = "", Height = 25, TabIndex = 5, Margin = new Thickness(3, 3, 3, 3) }, "txtTarget");
            // Double-tapping the target box is handled separately from the Browse button beside
            // it.
            txtTarget.DoubleTapped += txtTarget_DoubleTapped;
            inputPanel.Children.Add(txtTarget);
            sourcePanel.Children.Add(inputPanel);

            tabPanel.Children.Add(sourcePanel);

            var linkPanel = new DockPanel();
            DockPanel.SetDock(linkPanel, Dock.Top);
            // The three links share one row. "View output folder" docks left and "Messages" docks
            // right. "Compare", added last, fills the middle and centres itself there. Their tab
            // indexes, 12, 13 and 14, follow that left, centre, right order rather than the order
            // they are added.
            linkViewOutputFolder = RegisterNamed(new HyperlinkButton { TabIndex = 12, Content = "View output folder", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 3, 3, 3) }, "linkViewOutputFolder");
            DockPanel.SetDock(linkViewOutputFolder, Dock.Left);
            linkViewOutputFolder.Click += linkViewOutputFolder_LinkClicked;
            linkPanel.Children.Add(linkViewOutputFolder);
            linkConversionMessages = RegisterNamed(new HyperlinkButton { TabIndex = 14, Content = "Messages", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(3, 3, 3, 3) }, "linkConversionMessages");
            DockPanel.SetDock(linkConversionMessages, Dock.Right);
            linkConversionMessages.Click += linkConversionMessages_LinkClicked;
            linkPanel.Children.Add(linkConversionMessages);
            linkCompare = RegisterNamed(new HyperlinkButton { TabIndex = 13, Content = "Compare converted code to original", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(3, 3, 3, 3) }, "linkCompare");
            DockPanel.SetDock(linkCompare, Dock.Right);
            linkCompare.Click += linkCompare_LinkClicked;
            linkPanel.Children.Add(linkCompare);
            tabPanel.Children.Add(linkPanel);

            lblConversionHistory = RegisterNamed(new Label { Content = "Conversion history", Margin = new Thickness(0, 3, 0, 2) }, "lblConversionHistory");
            DockPanel.SetDock(lblConversionHistory, Dock.Top);
            tabPanel.Children.Add(lblConversionHistory);

            // The grid is the tab panel's last child, so it fills all the space left below the
            // link row and the label, whatever its Dock value says.
            grdHistory = RegisterNamed(new DataGrid { TabIndex = 15, Margin = new Thickness(0, 0, 0, 11) }, "grdHistory");
            grdHistory.Classes.Add("DorbevoReadOnlyMultipleSelectionGrid");
            DockPanel.SetDock(grdHistory, Dock.Bottom);
            // The items come from a ConversionHistory property on the inherited DataContext.
            // Nothing here sets that context, so the grid stays empty until one with that property
            // is supplied.
            grdHistory.Bind(DataGrid.ItemsSourceProperty, new Binding("ConversionHistory"));
            grdHistory.DoubleTapped += grdHistory_DoubleTapped;
            grdHistory.Sorting += grdHistory_Sorting;
            // The star widths are relative shares. For example, 700 pixels of grid width gives
            // 210, 210, 140 and 140 pixels to the four columns.
            grdHistory.Columns.Add(CreateTextColumn("Original Source", "OriginalSource", 0.30));
            grdHistory.Columns.Add(CreateTextColumn("Converted Output", "ConvertedOutput", 0.30));
            grdHistory.Columns.Add(CreateTextColumn("Date Converted", "DateConverted", 0.20));
            grdHistory.Columns.Add(CreateTextColumn("Original Messages", "OriginalMessages", 0.20));

            var historyMenu = new ContextMenu();
            // The Opening handler runs each time the menu is about to show, before the user picks
            // an item, so it can adjust the items for the current selection.
            historyMenu.Opening += HistoryRightClickMenu_Opening;
            // Launch and Compare get no click handler here, unlike the other five history actions.
            historyMenu.Items.Add(ctxLaunchProject = CreateMenuItem("ctxLaunchProject", "Launch Converted Project", null));
            historyMenu.Items.Add(ctxViewDestinationFolder = CreateMenuItem("ctxViewDestinationFolder", "View Output Folder...", ctxViewDestinationFolder_Click));
            historyMenu.Items.Add(ctxRepeatConversion = CreateMenuItem("ctxRepeatConversion", "Repeat this Conversion", ctxRepeatConversion_Click));
            historyMenu.Items.Add(ctxCompareConvertedCodeToOriginalCode = CreateMenuItem("ctxCompareConvertedCodeToOriginalCode", "Compare Converted Code to Original...", null));
            historyMenu.Items.Add(ctxConversionMessages = CreateMenuItem("ctxConversionMessages", "Remaining Conversion Messages...", ctxConversionMessages_Click));
            historyMenu.Items.Add(ctxDeleteFromList = CreateMenuItem("ctxDeleteFromList", "Remove from this List", ctxDeleteFromList_Click));
            historyMenu.Items.Add(ctxClearEntireList = CreateMenuItem("ctxClearEntireList", "Clear Entire List", ctxClearEntireList_Click));
            grdHistory.ContextMenu = historyMenu;
            tabPanel.Children.Add(grdHistory);

            return tab;
        }

        private TabItem CreateSnippetConverterTab()
        {
            // TabIndex 1 places this tab after the Folder Converter tab in keyboard order.
            var tab = new TabItem { Header = "Snippet Converter", TabIndex = 1 };
            tab.Classes.Add("DorbevoTabItem");
            var tabPanel = new DockPanel { Margin = new Thickness(0, 6, 0, 0) };
            tab.Content = tabPanel;

            // The button bar is added to the tab panel before the snippet grid and docks to the
            // bottom. The grid, added last, fills all the height above it.
            var buttonBar = new DockPanel { Margin = new Thickness(0, 2, 0, 6) };
            DockPanel.SetDock(buttonBar, Dock.Bottom);

            var leftButtons = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(leftButtons, Dock.Left);
            leftButtons.Children.Add(cmdInsertFile = CreateButton("cmdInsertFile", 2, "_Insert File...", new Thickness(0, 4, 3, 3), cmdInsertFile_Click));
            leftButtons.Children.Add(cmdConvertSnippet = CreateButton("cmdConvertSnippet", 3, "Con_vert", new Thickness(3, 4, 3, 3), cmdConvertSnippet_Click));
            buttonBar.Children.Add(leftButtons);

            // The right-hand group is the bar's last child and so fills the remaining width. Right
            // alignment pins the Copy All and Save buttons to the bar's right edge.
            var rightButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(rightButtons, Dock.Right);
            rightButtons.Children.Add(cmdOutputCopyAll = CreateButton("cmdOutputCopyAll", 5, "Copy _All", new Thickness(0, 4, 3, 3), cmdOutputCopyAll_Click));
            rightButtons.Children.Add(cmdSaveSnippet = CreateButton("cmdSaveSnippet", 6, "_Save...", new Thickness(3, 4, 0, 3), cmdSaveSnippet_Click));
            buttonBar.Children.Add(rightButtons);

            tabPanel.Children.Add(buttonBar);

            var snippetGrid = new Grid { Margin = new Thickness(0, 4, 0, 3) };
            DockPanel.SetDock(snippetGrid, Dock.Top);
            // The layout is two equal star columns around a fixed 3-pixel splitter column. At 763
            // pixels of width, each text box gets (763 - 3) / 2 = 380 pixels. The 150-pixel
            // minimums stop the splitter from squeezing either side below 150.
            snippetGrid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star) { MinWidth = 150 });
            snippetGrid.ColumnDefinitions.Add(new ColumnDefinition(3, GridUnitType.Pixel) { MinWidth = 3 });
            snippetGrid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star) { MinWidth = 150 });

            // AcceptsReturn and AcceptsTab make Enter and Tab insert text, so Tab cannot move
            // focus out of the source box. ClearSelectionOnLostFocus false keeps the selection
            // visible while a menu or button has focus.
            txtSnippetSource = RegisterNamed(new TextBox { TabIndex = 0, Text = "", AcceptsReturn = true, AcceptsTab = true, ClearSelectionOnLostFocus = false, Watermark = "Enter original code here and click 'Convert'" }, "txtSnippetSource");
            Grid.SetColumn(txtSnippetSource, 0);
            // Allowing drops lets files or text be dragged onto the source box. The drop handling
            // itself is attached elsewhere in this class.
            DragDrop.SetAllowDrop(txtSnippetSource, true);
            // Pointer-enter and focus handlers are attached to both text boxes in the same way, so
            // each box can react when it becomes the active side.
            txtSnippetSource.PointerEntered += txtSnippetSource_PointerEntered;
            txtSnippetSource.GotFocus += txtSnippetSource_GotFocus;
            txtSnippetSource.TextChanged += txtSnippetSource_TextChanged;

            var sourceMenu = new ContextMenu();
            sourceMenu.Items.Add(ctxConvertSnippet = CreateMenuItem("ctxConvertSnippet", "Con_vert", ctxConvertSnippet_Click, null, "icons8-support-24.png"));
            sourceMenu.Items.Add(ctxConvertSnippetUsingDefaultOptions = CreateMenuItem("ctxConvertSnippetUsingDefaultOptions", "Convert using Default Options", ctxConvertSnippetUsingDefaultOptions_Click));
            sourceMenu.Items.Add(ctxInsertFile = CreateMenuItem("ctxInsertFile", "_Insert File...", ctxInsertFile_Click, null, "icons8-file-24.png"));
            sourceMenu.Items.Add(new Separator());
            sourceMenu.Items.Add(ctxSourceSelectAll = CreateMenuItem("ctxSourceSelectAll", "Select All", ctxSourceSelectAll_Click, "Ctrl+A"));
            sourceMenu.Items.Add(ctxSourceClear = CreateMenuItem("ctxSourceClear", "C_lear", ctxSourceClear_Click, null, "icons8-eraser-24.png"));
            sourceMenu.Items.Add(new Separator());
            // The three test entries and Samples have no click handler here. They serve as submenu
            // containers.
            sourceMenu.Items.Add(ctxTests1 = CreateMenuItem("ctxTests1", "Tests1", null));
            sourceMenu.Items.Add(ctxTests2 = CreateMenuItem("ctxTests2", "Tests2", null));
            sourceMenu.Items.Add(ctxTests3 = CreateMenuItem("ctxTests3", "Tests3", null));
            sourceMenu.Items.Add(ctxSamples = CreateMenuItem("ctxSamples", "Samples", null));
            sourceMenu.Items.Add(new Separator());
            sourceMenu.Items.Add(ctxSourceFont = CreateMenuItem("ctxSourceFont", "F_ont...", SourceFont_Click));
            sourceMenu.Items.Add(new Separator());
            // The cut, copy, paste and undo shortcuts repeat the gestures on the main Edit menu
            // items.
            sourceMenu.Items.Add(ctxSourceCut = CreateMenuItem("ctxSourceCut", "Cu_t", ctxSourceCut_Click, "Ctrl+X", "icons8-cut-24.png"));
            sourceMenu.Items.Add(ctxSourceCopy = CreateMenuItem("ctxSourceCopy", "_Copy", ctxSourceCopy_Click, "Ctrl+C", "icons8-copy-24.png"));
            sourceMenu.Items.Add(ctxSourcePaste = CreateMenuItem("ctxSourcePaste", "_Paste", ctxSourcePaste_Click, "Ctrl+V", "icons8-paste-24.png"));
            sourceMenu.Items.Add(ctxSourceUndo = CreateMenuItem("ctxSourceUndo", "_Undo", ctxSourceUndo_Click, "Ctrl+Z"));
            txtSnippetSource.ContextMenu = sourceMenu;
            snippetGrid.Children.Add(txtSnippetSource);

            // Focusable false keeps the splitter out of keyboard focus, so tabbing moves straight
            // from the source box's neighbours to the output box. Resizing is done only by
            // dragging.
            var splitter = new GridSplitter { ResizeDirection = GridResizeDirection.Columns, Focusable = false };
            Grid.SetColumn(splitter, 1);
            snippetGrid.Children.Add(splitter);

            // The output box is read-only and does not accept Tab, so Tab moves focus onward from
            // it, unlike the source box.
            txtSnippetOutput = RegisterNamed(new TextBox { TabIndex = 1, Text = "", AcceptsReturn = true, IsReadOnly = true, ClearSelectionOnLostFocus = false, Watermark = "Converted code will appear here" }, "txtSnippetOutput");
            Grid.SetColumn(txtSnippetOutput, 2);
            txtSnippetOutput.PointerEntered += txtSnippetOutput_PointerEntered;
            txtSnippetOutput.GotFocus += txtSnippetOutput_GotFocus;

            var outputMenu = new ContextMenu();
            outputMenu.Items.Add(ctxOutputSelectAll = CreateMenuItem("ctxOutputSelectAll", "Select All", ctxOutputSelectAll_Click, "Ctrl+A"));
            outputMenu.Items.Add(ctxOutputCopyAll = CreateMenuItem("ctxOutputCopyAll", "Copy _All", ctxOutputCopyAll_Click, null, "icons8-select-all-24.png"));
            outputMenu.Items.Add(ctxOutputClear = CreateMenuItem("ctxOutputClear", "C_lear", ctxOutputClear_Click, null, "icons8-eraser-24.png"));
            // Copy of the selection comes after Copy All here. Its Ctrl+C gesture matches the Copy
            // items in the other menus.
            outputMenu.Items.Add(ctxOutputCopySelected = CreateMenuItem("ctxOutputCopySelected", "_Copy", ctxOutputCopySelected_Click, "Ctrl+C", "icons8-copy-24.png"));
            outputMenu.Items.Add(new Separator());
            outputMenu.Items.Add(ctxOutputSave = CreateMenuItem("ctxOutputSave", "_Save...", ctxOutputSave_Click, "Ctrl+S", "icons8-save-24.png"));
            outputMenu.Items.Add(new Separator());
            outputMenu.Items.Add(ctxOutputFont = CreateMenuItem("ctxOutputFont", "F_ont...", OutputFont_Click));
            txtSnippetOutput.ContextMenu = outputMenu;
            snippetGrid.Children.Add(txtSnippetOutput);

            tabPanel.Children.Add(snippetGrid);

            return tab;
        }

        /// <summary>
        /// Sets the element's Name and registers it under that same name, then returns it, so a
        /// control can be created, registered and assigned to a field in one expression. Names must
        /// be unique within the scope: registering a different element under a name already used
        /// makes Register throw. Registering after Complete also fails.
        /// </summary>
        private T RegisterNamed<T>(T element, string name) where T : StyledElement
        {
            element.Name = name;
            layoutNameScope.Register(name, element);
            return element;
        }

        /// <summary>
        /// Creates a new 16 by 16 image on every call, because a control can have only one visual
        /// parent. The same icon file used by both a menu item and a toolbar button therefore needs
        /// two separate calls. The bitmap is decoded from the asset stream each time, and a missing
        /// file makes AssetLoader.Open throw.
        /// </summary>
        private static Image CreateIcon(string fileName)
        {
            return new Image
            {
                Width = 16,
                Height = 16,
                Source = new Bitmap(AssetLoader.Open(new Uri(ImageFolder + fileName)))
            };
        }

        /// <summary>
        /// Top-level headers only get the "DorbevoMainMenuHeader" style class. Callers that need to
        /// find a header by name wrap this call in RegisterNamed themselves.
        /// </summary>
        private static MenuItem CreateMenuHeader(string header)
        {
            var item = new MenuItem { Header = header };
            item.Classes.Add("DorbevoMainMenuHeader");
            return item;
        }

        /// <summary>
        /// Every argument except the header is optional. A null name skips registration, a null
        /// click leaves the item without a handler, a null gesture adds no shortcut, and a null
        /// icon file leaves the item with no icon. Gesture strings must be in a form that
        /// KeyGesture.Parse accepts, such as "Ctrl+S" or "F3".
        /// </summary>
        private MenuItem CreateMenuItem(string name, string header, EventHandler<RoutedEventArgs> click, string gesture = null, string iconFile = null)
        {
            var item = new MenuItem { Header = header };
            if (name != null)
                RegisterNamed(item, name);
            if (click != null)
                item.Click += click;
            if (gesture != null)
            {
                // HotKey makes the shortcut actually trigger the item, while InputGesture only
                // displays the shortcut text in the menu. The same string is parsed twice so that
                // the displayed and working shortcuts cannot differ.
                item.HotKey = KeyGesture.Parse(gesture);
                item.InputGesture = KeyGesture.Parse(gesture);
            }
            if (iconFile != null)
                item.Icon = CreateIcon(iconFile);
            return item;
        }

        /// <summary>
        /// Toolbar buttons show only an icon, so the tooltip is the only text that names their
        /// action. Each one docks left, which keeps the buttons in the order they were created.
        /// </summary>
        private Button CreateToolbarButton(string name, string toolTip, EventHandler<RoutedEventArgs> click, string iconFile)
        {
            var button = RegisterNamed(new Button { Content = CreateIcon(iconFile) }, name);
            DockPanel.SetDock(button, Dock.Left);
            button.Classes.Add("DorbevoToolbarButton");
            ToolTip.SetTip(button, toolTip);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// The tab index is set by the caller, so keyboard order within each panel is fixed at the
        /// call sites. A null click is allowed and leaves the button inert.
        /// </summary>
        private Button CreateButton(string name, int tabIndex, string content, Thickness margin, EventHandler<RoutedEventArgs> click)
        {
            var button = RegisterNamed(new Button { TabIndex = tabIndex, Content = content, Margin = margin }, name);
            button.Classes.Add("DorbevoButton");
            if (click != null)
                button.Click += click;
            return button;
        }

        /// <summary>
        /// The binding path is resolved against each row's item, so the names here must match the
        /// properties of the items in the bound ConversionHistory collection. The star width is
        /// this column's relative share of the grid width.
        /// </summary>
        private static DataGridTextColumn CreateTextColumn(string header, string bindingPath, double starWidth)
        {
            return new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding(bindingPath),
                Width = new DataGridLength(starWidth, DataGridLengthUnitType.Star)
            };
        }
    }
}
