/*
 * Shows the entries of an AKBAInstance as a grid. Each entry is copied into a Wrapper row holding
 * its position and its adjacency list bounds, and ArrayView turns the row's public properties into
 * columns, with Index first.
 */
using System;
using Syvara.Files;

namespace Syvara.Browser.Views
{
	internal class AkiraAlphaBspView : ArrayView
	{	
		public AkiraAlphaBspView(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}
		
		class Wrapper
		{
			private int index;
			public int Index { get { return index; } set { index = value; } }
			
			private int listStart;
			public int ListStart { get { return listStart; } set { listStart = value; } }
			 
			private int listEnd;
			public int ListEnd { get { return listEnd; } set { listEnd = value; } }
		}
		
		protected override void OnInstanceChanged(EventArgs e) 
		{
			// The base handler binds the instance itself when it is enumerable. The wrapper rows
			// set below then replace that binding.
			base.OnInstanceChanged(e);
			if (Instance == null) {
				this.DataSource = null;
				return;
			}
			AKBAInstance instance = (AKBAInstance)Instance;
			Wrapper[] data = new Wrapper[instance.Count];
			for (int i = 0; i < data.Length; i++) {
				data[i] = new Wrapper();
				data[i].Index = i;
				data[i].ListStart = instance[i].AdjacenyListStart;
				data[i].ListEnd = instance[i].AdjacencyListEnd;
			}
			this.DataSource = data;
			return;
		}
	}
}
