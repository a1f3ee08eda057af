/*
 * Shows a BINA instance either as a read-only grid of its Collection items or through a
 * ParticleView, and reports the selected grid row to the ISelectionService. Setting Instance casts
 * the value and calls OnInstanceChanged, which picks which child controls are visible between
 * SuspendLayout and ResumeLayout so the layout is recalculated once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Syvara.Files;
using Syvara.Browser.Framework;

namespace Syvara.Browser.Views
{
	internal class BinaryView : UserControl, IInstanceView
	{
		private IServiceProvider serviceProvider;
		private BINAInstance instance;
		private DataGridView objectList;
		private readonly ParticleView particleView;
		private readonly Splitter leftSplitter;
		private readonly DataGridViewEx dataGridView;
		
		public BinaryView(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			this.particleView = new ParticleView(serviceProvider);
			this.particleView.Visible = false;
			this.particleView.Dock = DockStyle.Fill;
			Controls.Add(particleView);
			
			this.leftSplitter = new SplitterEx();
			Controls.Add(leftSplitter);
			
			this.dataGridView = new DataGridViewEx();
			this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGridView.AllowUserToOrderColumns = true;
			this.dataGridView.Dock = DockStyle.Fill;
			this.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
			this.dataGridView.ReadOnly = true;
			this.dataGridView.Visible = false;
			this.dataGridView.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
			Controls.Add(dataGridView);
			// objectList and dataGridView refer to the same grid; OnInstanceChanged uses the first
			// name and the selection handler the second.
			this.objectList = dataGridView;
		}
		
		public Instance Instance {
			set {
				// A value that is not a BINAInstance throws InvalidCastException here; null passes
				// the cast and hides every child control.
				instance = (BINAInstance)value;
				OnInstanceChanged();
			}
			get { return instance; }
		}
		
		private void OnInstanceChanged()
		{
			SuspendLayout();
			if (instance == null) {
				leftSplitter.Visible = false;
				particleView.Visible = false;
				objectList.Visible = false;
			} else if (instance.Collection != null) {
				particleView.Visible = false;
				objectList.Visible = true;
				leftSplitter.Visible = false;
				// need to use the untyped version
				BindingList<object> binList = new BindingList<object>(new List<object>((IEnumerable<object>)instance.Collection));
				// The filter accepts every item, so all rows are shown.
				this.objectList.DataSource = new BindingListView<object>(binList, item => true);
				
			} else if (instance.ParticleClass != null) {
				leftSplitter.Visible = false;
				objectList.Visible = false;
				particleView.Visible = true;
				particleView.Instance = instance;
				
			} else {
				leftSplitter.Visible = false;
				particleView.Visible = false;
				objectList.Visible = false;
			}
			ResumeLayout();
		}
		
		void dataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			// With no selection service registered, selection changes are ignored.
			ISelectionService selectionService = (ISelectionService)serviceProvider.GetService(typeof(ISelectionService));
			if (selectionService == null) {
				return;
			}
			// Only the first selected row is published, and an empty selection clears it with
			// null.
			if (dataGridView.SelectedRows.Count == 0) {
				selectionService.SetSelectedObject(null);
			} else {
				selectionService.SetSelectedObject(dataGridView.SelectedRows[0].DataBoundItem);
			}
		}
	}
}
