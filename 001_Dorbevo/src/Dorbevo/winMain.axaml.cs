/*
 * Code-behind for the main window, which hosts a folder-conversion tab (index 0) and a snippet tab
 * (index 1). The constructor sets up the conversion core, handlers and menus, then restores the
 * last selected tab. Each tab switch retitles the shared toolbar buttons and Clear menu item and
 * turns on only that tab's functions. While the sync checkbox is checked, vertical scrolling in
 * the snippet source and output boxes is mirrored between their inner scroll viewers, and two
 * flags keep each mirrored move from echoing back.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Platform.Storage;
using AvaloniaMVVM.ViewModels;
using Avalonia.Threading;
using System;
using System.Linq;
using JavaToCPlusLogic;
using System.Windows.Input;
using AvaloniaMVVM.Data;

namespace Dorbevo;

internal partial class winMain 
    : Window
{
    private const string SYNC_SNIPPET_CONVERSION_SCROLLING = "synchronize_snippet_conversion_scrolling";

    private MainWindowHistoryViewModel _historyViewModel;
    private Avalonia.Controls.WindowState _lastNonMinimizedWindowState;
    private int _lastNormalStateWidth;
    private int _lastNormalStateHeight;

    private readonly TextSearch _sourceSearch;
    private readonly TextSearch _outputSearch;
    private bool _lastFocusWasSnippetSource;
    private bool _sourceTextChangedAtLeastOnce;
    private string _lastSourceText;
    /// <summary>
    /// Both viewers stay null until SetTextboxScrollViewers finds them in the text boxes' visual
    /// trees; until then no scroll syncing happens.
    /// </summary>
    private ScrollViewer _originalScrollViewer;
    private ScrollViewer _convertedScrollViewer;

    /* used to determine which scrollbar initiated the scrolling event (to avoid either 
        scroll viewer being driven into an infinite loop of scroll synchronization */
    private bool _originalScrollEventActive;

    /* used to determine which scrollbar initiated the scrolling event (to avoid either 
        scroll viewer being driven into an infinite loop of scroll synchronization */
    private bool _convertedScrollEventActive;

    private const string LAST_MAIN_TAB = "last_main_tab";

    private const string FIRST_USE_EULA = "first_use_eula";

    private bool _sortingHistoryByCode;
    private string _traceFile;

    private static string _conversionProcessFile;

    private string _lastFewLinesFile;

    // The target of the last folder conversion, opened by the output-folder and messages links.
    private string _convertedFilesPath = "";

    public winMain()
    {
        InitializeComponent();

        // In the designer only the XAML is loaded, so the searches, handlers and app setup below
        // are never created there.
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            return;
        }

        TraceLog.Write("+ main window constructor");

        AppCore.Initialize(EnumCPlusCompilerVersion.Code);

        WindowManager.MainWindow = this;

        AppDomain.CurrentDomain.UnhandledException +=
            OnDomainUnhandledException;

        // On .NET Core, legacy code-page encodings are only available through Encoding.GetEncoding
        // after this provider is registered; without it those lookups throw.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        _sourceSearch = new TextSearch(txtSnippetSource, this);
        _outputSearch = new TextSearch(txtSnippetOutput, this);

        if (ProductEdition.IsFreeEdition || ProductEdition.IsTrialEdition)
        {
            ((TabItem) tabMain.Items[0]).Header = "Folder Converter";
        }
        else
        {
            ((TabItem) tabMain.Items[0]).Header = "Project & Folder Converter";
        }
        ctxCompareConvertedCodeToOriginalCode.Click += ctxCompareConvertedCodeToOriginalCode_Click;

        ctxLaunchProject.IsVisible = false;

        InitializeAggregateConversionFunctions();
        AddSampleAndTestMenuItems();

        // Direct plus Bubble routing lets drops made over child controls bubble up to this
        // window-level handler.
        AddHandler(DragDrop.DropEvent, txtSnippetSource_DragDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        // A restored value of 1 opens the snippet tab; any other value activates the folder tab.
        int previousTab = LastMainTab;
        tabMain.SelectedIndex = previousTab;

        if (previousTab == 1)
        {
            ActivateSnippetTab();
        }
        else
        {
            ActivateAggregateTab();
        }

        // Subscribed after the restore above, so setting SelectedIndex there does not activate the
        // tab a second time.
        tabMain.SelectionChanged += tabMain_SelectionChanged;

        TraceLog.Write("- main window constructor");
    }

    /// <summary>
    /// The output handler sets _convertedScrollEventActive before moving this viewer, so the
    /// resulting event is consumed here without syncing back. For example, scrolling the output by
    /// 40 pixels moves the source by the same amount and stops here.
    /// </summary>
    private void txtSnippetSource_OnScrollChanged(object _p0, Avalonia.Controls.ScrollChangedEventArgs e)
    {
        if (_convertedScrollEventActive)
        {
            _convertedScrollEventActive = false;
            return;
        }

        if (chkSyncScrolling.IsChecked.Value)
        {
            // Only vertical movement is mirrored; horizontal-only changes are ignored.
            if (e.OffsetDelta.Y != 0)
            {
                _originalScrollEventActive = true;

                // When the output view cannot move, no echo event arrives to clear the flag.
                if (!ScrollSynchronizer.SynchronizeVerticalOffset(_originalScrollViewer, _convertedScrollViewer))
                {
                    _originalScrollEventActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of the source handler with the roles swapped: it consumes echoes caused by source
    /// scrolling and pushes its own vertical moves to the source viewer.
    /// </summary>
    private void txtSnippetOutput_OnScrollChanged(object _p0, Avalonia.Controls.ScrollChangedEventArgs e)
    {
        if (_originalScrollEventActive)
        {
            _originalScrollEventActive = false;
            return;
        }

        if (chkSyncScrolling.IsChecked.Value)
        {
            if (e.OffsetDelta.Y != 0)
            {
                _convertedScrollEventActive = true;

                // When the source view cannot move, no echo event arrives to clear the flag.
                if (!ScrollSynchronizer.SynchronizeVerticalOffset(_convertedScrollViewer, _originalScrollViewer))
                {
                    _convertedScrollEventActive = false;
                }
            }
        }
    }

    /// <summary>
    /// The guard covers a call before the named control exists; indices other than 0 or 1, such as
    /// -1, change nothing.
    /// </summary>
    private void tabMain_SelectionChanged(object _p0, Avalonia.Controls.SelectionChangedEventArgs e)
    {
        if (tabMain is null)
        {
            return;
        }

        if (tabMain.SelectedIndex is 0)
        {
            ActivateAggregateTab();
        }
        else if (tabMain.SelectedIndex is 1)
        {
            ActivateSnippetTab();
        }
    }

    /// <summary>
    /// The lookup and handler hookup run only while the source viewer is still null, so repeated
    /// calls do not attach the scroll handlers twice.
    /// </summary>
    private void SetTextboxScrollViewers()
    {
        if (_originalScrollViewer is null)
        {
            // The ScrollViewer comes from the text box template, so it exists only after the
            // template is applied; before that this returns null.
            _originalScrollViewer = txtSnippetSource.GetVisualDescendants().OfType<ScrollViewer>().FirstOrDefault();

            if (_originalScrollViewer is not null)
            {
                _originalScrollViewer.ScrollChanged += txtSnippetSource_OnScrollChanged;
            }

            _convertedScrollViewer = txtSnippetOutput.GetVisualDescendants().OfType<ScrollViewer>().FirstOrDefault();

            if (_convertedScrollViewer is not null)
            {
                _convertedScrollViewer.ScrollChanged += txtSnippetOutput_OnScrollChanged;
            }
        }
    }

    /// <summary>
    /// Write-only, and it shares tbConvert with SnippetConversionEnabled, so the last setter called
    /// decides that button's state.
    /// </summary>
    public bool FolderConversionEnabled
    {
        set
        {
            tbConvert.IsEnabled = value;
            cmdConvertAggregate.IsEnabled = value;
        }
    }

    public bool SnippetConversionEnabled
    {
        set
        {
            tbConvert.IsEnabled = value;
            cmdConvertSnippet.IsEnabled = value;
            ctxConvertSnippet.IsEnabled = value;
            ctxConvertSnippetUsingDefaultOptions.IsEnabled = value;

            // While snippet conversion is disabled, a wait cursor shows over the source box, and
            // the arrow returns when it is enabled again.
            if (value)
            {
                txtSnippetSource.Cursor = new Avalonia.Input.Cursor(StandardCursorType.Arrow);
            }
            else
            {
                txtSnippetSource.Cursor = new Avalonia.Input.Cursor(StandardCursorType.Wait);
            }
        }
    }

    /// <summary>
    /// Mirrors Search.CanFindAgain, so it must be called again whenever that value changes.
    /// </summary>
    public void EnableFindAgain()
    {
        mnuFindAgain.IsEnabled = Search.CanFindAgain;
    }

    /// <summary>
    /// The three test entries are hidden before the snippet samples are added to the menus.
    /// </summary>
    private void AddSampleAndTestMenuItems()
    {
        ctxTests1.IsVisible = false;
        ctxTests2.IsVisible = false;
        ctxTests3.IsVisible = false;
        AddSnippetConverterSamples();
    }

    private void ActivateSnippetTab()
    {
        // The same toolbar buttons and Clear item serve both tabs, so their tooltip and header
        // text are reset on every switch.
        ToolTip.SetTip(tbConvert, "Convert snippet");
        ToolTip.SetTip(tbErase, "Clear original & converted code");
        mnuClear.Header = "C_lear Original & Converted Code";

        EnableSnippetTabFunctions(true);
        EnableAggregateTabFunctions(false);
        EnableSourceCodeActions();
        EnableOutputCodeActions();
    }

    private void ActivateAggregateTab()
    {
        // The snippet boxes' context menus are turned off while the folder tab is active.
        txtSnippetSource.ContextMenu.IsEnabled = false;
        txtSnippetOutput.ContextMenu.IsEnabled = false;

        ToolTip.SetTip(tbConvert, "Convert folder");
        ToolTip.SetTip(tbErase, "Clear source & output folders");
        mnuClear.Header = "C_lear Source & Output Folders";

        EnableSnippetTabFunctions(false);
        EnableAggregateTabFunctions(true);
    }
}
