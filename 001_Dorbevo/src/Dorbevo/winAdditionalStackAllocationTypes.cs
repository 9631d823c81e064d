/*
 * Lets the user add, edit and delete stack-allocated type entries kept in a view model list that
 * is bound to a grid, and commits them to DorbevoOptions on OK. Add and edit each open a
 * winAdditionalStackAllocationTypeItem dialog, and they change the list only when that dialog
 * returns OK. After such a change the list is sorted and the grid rebound. The edit and delete
 * buttons follow the grid selection. Window placement is restored on open and saved on close.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

using AvaloniaMVVM.ViewModels;

using Dorbevo;

namespace Dorbevo;

partial class winAdditionalStackAllocationTypes : Window, IDialogResultWindow
	{
		/// <summary>
		/// Starts as Cancel, so closing by any route other than OK reports Cancel to the caller.
		/// </summary>
		public DialogResult DialogResult {get; private set;} = DialogResult.Cancel;

		private readonly AdditionalStackAllocationTypesViewModel _viewModel;

		public winAdditionalStackAllocationTypes()
		{
			this.InitializeComponent();

			// In the designer the view model is never created, so the window shows only its
			// layout.
			if (Avalonia.Controls.Design.IsDesignMode)
				return;

			this.Title = "Additional Stack Allocation Types";
			_viewModel = new AdditionalStackAllocationTypesViewModel();
			_viewModel.SortList();

			grdAdditionalStackAllocationTypes.DataContext = _viewModel;

			EnableOrDisableEditAndDeleteAbility();
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (Avalonia.Controls.Design.IsDesignMode)
				return;
			MyPreferences.Restore(this);
		}

		protected override void OnClosing(WindowClosingEventArgs e)
		{
			base.OnClosing(e);

			// Runs on every close, whether by OK or Cancel.
			MyPreferences.Save(this);
		}

		private async void cmdAdd_Click(object sender, RoutedEventArgs e)
		{
			// A blank entry with an empty name and all three flags false, for the item dialog to
			// fill in.
			StackAllocatedType newStackAllocation = new StackAllocatedType("", false, false, false);

			var inst = new winAdditionalStackAllocationTypeItem(newStackAllocation);
			await inst.ShowDialog(this);

			if (inst.DialogResult == DialogResult.OK)
			{
				_viewModel._forcedStackAllocationList.Add(inst.NewStackAllocation);
				_viewModel.SortList();

				//Refresh the grid with the new item.
				grdAdditionalStackAllocationTypes.DataContext = null;
				// Clearing first matters: assigning the same view model again would not count as a
				// change, so the grid would not rebind.
				grdAdditionalStackAllocationTypes.DataContext = _viewModel;

				EnableOrDisableEditAndDeleteAbility();
			}
		}

		private async void cmdEdit_Click(object sender, RoutedEventArgs e)
		{
			await EditSelectedItem();
		}

		private async void grdAdditionalStackAllocationTypes_DoubleTapped(object sender, TappedEventArgs e)
		{
			await EditSelectedItem();
		}

		private async System.Threading.Tasks.Task EditSelectedItem()
		{
			if (grdAdditionalStackAllocationTypes.SelectedItem != null)
			{
				var selectedItem = grdAdditionalStackAllocationTypes.SelectedItem as StackAllocatedType;

				var inst = new winAdditionalStackAllocationTypeItem(selectedItem);
				await inst.ShowDialog(this);

				if (inst.DialogResult == DialogResult.OK)
				{
					// The edited copy replaces the entry at the selected position before sorting,
					// so the list size stays the same.
					int selectedIndex = grdAdditionalStackAllocationTypes.SelectedIndex;
					_viewModel._forcedStackAllocationList.RemoveAt(selectedIndex);
					_viewModel._forcedStackAllocationList.Insert(selectedIndex, inst.NewStackAllocation);

					_viewModel.SortList();

					//Refresh the grid with the new item.
					grdAdditionalStackAllocationTypes.DataContext = null;
					grdAdditionalStackAllocationTypes.DataContext = _viewModel;
				}
			}
		}

		private void cmdDelete_Click(object sender, RoutedEventArgs e)
		{
			if (grdAdditionalStackAllocationTypes.SelectedItem != null)
			{
				_viewModel._forcedStackAllocationList.Remove(grdAdditionalStackAllocationTypes.SelectedItem as StackAllocatedType);
				EnableOrDisableEditAndDeleteAbility();
			}
		}

		private void grdAdditionalStackAllocationTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			EnableOrDisableEditAndDeleteAbility();
		}

		public void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			// A copy is passed, so the options do not share the view model's list.
			DorbevoOptions.SetStackAllocatedTypes(new List<StackAllocatedType>(_viewModel._forcedStackAllocationList));

			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void EnableOrDisableEditAndDeleteAbility()
		{
			// SelectedIndex is -1 when nothing is selected.
			cmdEdit.IsEnabled = (grdAdditionalStackAllocationTypes.SelectedIndex > -1);
			cmdDelete.IsEnabled = (grdAdditionalStackAllocationTypes.SelectedIndex > -1);
		}

		public void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		public async void cmdHelp_Click(object sender, RoutedEventArgs e)
		{
			await new winHelp(this.Title, StackAllocatedTypes.HelpText).ShowDialog(this);
		}
	}
