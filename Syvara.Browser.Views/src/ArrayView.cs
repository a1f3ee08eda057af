/*
 * Provides a read-only grid for an enumerable instance or a list of instance descriptors. It is
 * also the base for views that supply their own row objects through DataSource. Setting Instance
 * calls OnInstanceChanged, whose default binds the instance itself. Setting DataSource rebuilds
 * the columns from the public properties of the first non-null element, and binds a sortable
 * BindingListView when elements are classes. Selecting a row publishes its bound item, and
 * double-clicking a descriptor row navigates to its instance.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using Syvara.Files;
using System.ComponentModel;
using Syvara.Browser.Framework;

namespace Syvara.Browser.Views
{
	public class ArrayView : UserControl, IInstanceView
	{
		/// <summary>
		/// Wraps a value with its position, so that a sequence of ints can be shown as Index and
		/// Value columns.
		/// </summary>
		private class ValueArrayElement<T>
		{
			private int index;
			private T value;
			
			public ValueArrayElement(int index, T value)
			{
				this.index = index;
				this.value = value;
			}
			
			public int Index {
				get { return index; }
			}
			
			public T Value {
				get { return value; }
			}
		}
		
		/// <summary>
		/// Base for derived row types that keep a wrapped value and its position. Only Index is
		/// exposed here, so derived classes decide which other columns appear.
		/// </summary>
		protected abstract class ArrayElement<T>
		{
			protected readonly T value;
			private readonly int index;
			
			public ArrayElement(int index, T value)
			{
				this.index = index;
				this.value = value;
			}
			
			public int Index {
				get { return index; }
			}
		}
		
		private IServiceProvider serviceProvider;
		private DataGridViewEx dataGridView;
		private IEnumerable dataSource;
		private Instance instance;
		
		public ArrayView(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			this.dataGridView = new DataGridViewEx();
			this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView.Dock = DockStyle.Fill;
			this.dataGridView.CellDoubleClick += dataGridView_CellDoubleClick;
			this.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
			this.dataGridView.ReadOnly = true;
			this.dataGridView.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
			this.Controls.Add(dataGridView);
		}
		
		public IList<InstanceDescriptor> InstanceDescriptors { 
			get { return (IList<InstanceDescriptor>)dataSource; }
			set { 
				dataSource = value; 
				// Binds the descriptors through a BindingListView without going through
				// UpdateDataSource. Double-clicking one of these rows navigates to its instance.
				this.dataGridView.DataSource = new BindingListView<InstanceDescriptor>(new BindingList<InstanceDescriptor>(value));
			}
		}
		
		protected IEnumerable DataSource {
			get { return dataSource; }
			set { 
				dataSource = value; 
				UpdateDataSource(); 
			}
		}
		
		public Instance Instance {
			get { return instance; }
			set {
				// Reassigning the same reference does nothing, so the grid is not rebuilt.
				if (instance == value) {
					return;
				}
				instance = value;
				OnInstanceChanged(EventArgs.Empty);
			}
		}
		
		protected virtual void OnInstanceChanged(EventArgs e)
		{
			// An instance that is not enumerable yields null, which clears the grid.
			DataSource = instance as IEnumerable;
		}
		
		private void UpdateDataSource()
		{
			if (dataSource == null) {
				this.dataGridView.DataSource = null;
				return;
			}
			// Scans for the first non-null element, whose type decides both the columns and the
			// binding. An empty or all-null sequence clears the grid.
			IEnumerator enumerator = dataSource.GetEnumerator();
			object item = null;
			while (enumerator.MoveNext() && item == null) {
				item = enumerator.Current;
			}
			if (item == null) {
				this.dataGridView.DataSource = null;
				return;
			}
			this.dataGridView.Columns.Clear();
			DataGridViewColumn indexColumn = null;
			DataGridViewColumn nameColumn = null;
			
			// Boxed ints have no properties to show, so each value is rewrapped with its position.
			// For example, 7, 3 becomes the rows (0, 7) and (1, 3).
			if (item is int) {
				item = new ValueArrayElement<int>(0, (int)item);
				List<ValueArrayElement<int>> ints = new List<ValueArrayElement<int>>();
				int index = 0;
				foreach (int i in dataSource) {
					ints.Add(new ValueArrayElement<int>(index++, i));
				}
				dataSource = ints;
			}
			this.dataGridView.AutoGenerateColumns = false;
			// After Sort, columns follow property name order. Non-browsable, array and
			// Instance-typed properties get no column.
			var properties = TypeDescriptor.GetProperties(item);
			properties.Sort();
			foreach (PropertyDescriptor propertyDescriptor in properties) {
				if (propertyDescriptor.IsBrowsable && !propertyDescriptor.PropertyType.IsArray && !typeof(Instance).IsAssignableFrom(propertyDescriptor.PropertyType)) {
					DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
					column.HeaderText = propertyDescriptor.Name;
					column.DataPropertyName = propertyDescriptor.Name;
					column.ValueType = propertyDescriptor.PropertyType;
					if (propertyDescriptor.Name == "Index") {
						indexColumn = column;
					} else if (propertyDescriptor.Name == "Name") {
						nameColumn = column;
					} else {
						this.dataGridView.Columns.Add(column);
					}
				}
			}
			// Name is inserted before Index, so the final order is Index, Name, then the remaining
			// properties by name.
			if (nameColumn != null) {
				this.dataGridView.Columns.Insert(0, nameColumn);
			}
			if (indexColumn != null) {
				this.dataGridView.Columns.Insert(0, indexColumn);
			}

			// we convert the list to the element type and create a binding list + binding list view.
			// this approach gives us sorting capabilities.
			if (item.GetType().IsClass) {
				// Builds List<T>, BindingList<T> and BindingListView<T> for the first element's
				// type by reflection. Every non-null element must be of that type, because adding
				// another type to a List<T> through IList throws.
				IList values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(new System.Type[]{item.GetType()}));
				foreach (object el in dataSource) {
					if (el != null)
						values.Add(el);
				}
				Type bindingListType = typeof(BindingList<>).MakeGenericType(new System.Type[]{item.GetType()});
				System.Reflection.ConstructorInfo ctor = bindingListType.GetConstructor(new System.Type[]{values.GetType()});
				object bindingList = ctor.Invoke(new object[]{values});
				
				Type bindingListViewType = typeof(BindingListView<>).MakeGenericType(new System.Type[]{item.GetType()});
				System.Reflection.ConstructorInfo ctor1 = bindingListViewType.GetConstructor(new System.Type[]{bindingList.GetType()});
				object bindingListView = ctor1.Invoke(new object[]{bindingList});
				
				this.dataGridView.DataSource = bindingListView;
			} else {
				// Value-type elements are bound as a plain ArrayList, without the sortable view.
				// Null elements are dropped here as well.
				ArrayList values = new ArrayList();
				foreach (object el in dataSource) {
					if (el != null)
						values.Add(el);
				}
				this.dataGridView.DataSource = values;
			}
		}
		
		void dataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			ISelectionService selectionService = GetService<ISelectionService>();
			if (selectionService == null) {
				return;
			}
			// when user selects rows:
			if (dataGridView.SelectedRows.Count == 0) {
				selectionService.SetSelectedObject(null);
			} else {
				selectionService.SetSelectedObject(dataGridView.SelectedRows[0].DataBoundItem);
			}
		}

		void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header cells report index -1 and are ignored.
			if (e.RowIndex < 0 || e.ColumnIndex < 0) {
				return;
			}
			object boundItem = this.dataGridView.Rows[e.RowIndex].DataBoundItem;
			if (boundItem is InstanceDescriptor) {
				INavigationService navigationService = GetService<INavigationService>();
				if (navigationService != null) {
					navigationService.NavigateToInstance(((InstanceDescriptor)boundItem).Instance);
				}
			}
		}
		
		/// <summary>
		/// Callers treat a null result as the service not being available.
		/// </summary>
		private T GetService<T>() where T : class
		{
			return (T)serviceProvider.GetService(typeof(T));
		}
	}
}
