/*
 * A modal dialog for adding or editing one AdditionalStackAllocationType: the constructor that
 * takes a record fills the type-name box and three checkboxes from it. OK checks the name, builds
 * a new record from the controls, sets DialogResult to OK and closes. Callers read DialogResult
 * after the dialog closes, and NewStackAllocation only if it is OK.
 */
using System;

using Avalonia.Controls;
using Avalonia.Interactivity;

using Dorbevo;
namespace Dorbevo
{
    partial class winAdditionalStackAllocationTypeItem : Window, IDialogResultWindow
    {
        /// <summary>
        /// Starts as Cancel, so closing by Cancel or the window frame reports Cancel; only
        /// cmdOK_Click sets OK.
        /// </summary>
        public DialogResultValues DialogResult { get; private set; } = DialogResultValues.Cancel;
        public winAdditionalStackAllocationTypeItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Holds the passed-in record until OK replaces it, so after a cancel NewStackAllocation
        /// still returns the original.
        /// </summary>
        private AdditionalStackAllocationType _newStackAllocation;
        public winAdditionalStackAllocationTypeItem(AdditionalStackAllocationType p_0) :
            this()
        {
            // An empty type name means a new entry is being added; any text means an existing one
            // is being edited.
            if (p_0._type.Length > 0)
            {
                Title = "Edit Additional Stack Allocation Type";
            }
            else
            {
                Title = "Add Additional Stack Allocation Type";
            }
            _newStackAllocation = p_0;
            chkValueParametersAreConst.Content = frmMain.GetConstParametersCaption(false);
            txtFullyQualifiedType.Text = p_0._type;
            txtFullyQualifiedType.SelectionStart = 0;
            chkVariablesAreReferenceVariablesIfPossible.IsChecked = p_0._localVariablesAreReferenceWherePossible;
            chkParametersAreAlwaysReferenceParameters.IsChecked = p_0._parametersAreAlwaysReference;
            chkValueParametersAreConst.IsChecked = p_0._byValParametersAreConst;
        }
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            txtFullyQualifiedType.Focus();
        }
        public AdditionalStackAllocationType NewStackAllocation
        {
            get
            {
                return _newStackAllocation;
            }
        }
        public async void cmdOK_Click(object p_0, RoutedEventArgs e)
        {
            // Whitespace-only input shows a message and keeps the dialog open, leaving the record
            // and DialogResult unchanged.
            if (string.IsNullOrWhiteSpace(txtFullyQualifiedType.Text))
            {
                await MessageHelper.ShowMessage(this, "Enter a fully qualified type name.");
                txtFullyQualifiedType.Focus();
                return;
            }
            // The name is stored trimmed, so surrounding spaces are dropped.
            _newStackAllocation = new AdditionalStackAllocationType(
                txtFullyQualifiedType.Text.Trim(),
                (bool)chkValueParametersAreConst.IsChecked, (bool)chkParametersAreAlwaysReferenceParameters.IsChecked, (bool)chkVariablesAreReferenceVariablesIfPossible.IsChecked
                );
            DialogResult = DialogResultValues.OK;
            Close();
        }
        public void cmdCancel_Click(object p_0, RoutedEventArgs e)
        {
            Close();
        }
        public async void cmdHelp_Click(object p_0, RoutedEventArgs e)
        {
            await new winHelp(Title, frmMain.HelpSource).ShowDialog(this);
        }
    }
}
